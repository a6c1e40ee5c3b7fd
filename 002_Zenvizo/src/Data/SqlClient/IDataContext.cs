/*
 * Contract for a type that creates and holds a DataConnection.
 */
namespace Zenvizo.Data.SqlClient
{
    public interface IDataContext
    {
        DataConnection CreateConnection();
        DataConnection DataConnection { get; set; }
    }
}
