/*
 * Two command kinds: stored procedure (0) and command text (1).
 */
namespace Zenvizo.Data.SqlClient
{
    public enum CommandTypes
    {
        StoredProcedure = 0,
        CommandText = 1
    }
}
