/*
 * Names the kinds of data operation: non-query, reader, table fill, scalar and list mapping.
 */
namespace Zenvizo.Data.SqlClient
{
    public enum Operations
    {
        ExecuteNonQuery,
        ExecuteReader,
        FillDataTable,
        MapScalar,
        MapList
    }

}
