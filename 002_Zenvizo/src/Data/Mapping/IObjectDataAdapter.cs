/*
 * Contract for filling a target object from a DataRow or from a reader's current row.
 */
using System.Data;
using System.Collections.Generic;
namespace Zenvizo.Data.Mapping
{
    public interface IObjectDataAdapter
    {
        void Fill(object target, DataRow row);
        void Fill(object target, IDataReader reader, List<string> columnNames);
    }
}
