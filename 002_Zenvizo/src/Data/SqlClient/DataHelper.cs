using System;
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace Zenvizo.Data.SqlClient
{
    /// <summary>
    /// Provides a simple way to use the command objects.
    /// </summary>
    public static class DataHelper
    {
        /// <summary>
        /// Adds a parameter to the parameters collection of the specified SqlCommand.
        /// </summary>
        /// <param name="cmd">Specifies the SqlCommand.</param>
        /// <param name="parameterName">Specifies the name of the parameter.</param>
        /// <param name="dbType">Specifies the SqlDbType.</param>
        /// <param name="value">Specifies the value of the parameter.</param>
        public static void AddParameter(SqlCommand cmd, string parameterName, SqlDbType dbType, object value)
        {
            // The value is stored as is. Pass DBNull.Value to send SQL NULL, because a null Value
            // leaves the parameter without a value.
            SqlParameter param = new SqlParameter(parameterName, dbType);
            param.Value = value;
            cmd.Parameters.Add(param);
        }

        public static void AddMappedParameter(SqlCommand cmd, string parameterName, SqlDbType dbType, string sourceColumn)
        {
            // No value is set here. A SqlDataAdapter fills it from the named column of each row it
            // updates.
            SqlParameter param = new SqlParameter(parameterName, dbType);
            param.SourceColumn = sourceColumn;
            cmd.Parameters.Add(param);
        }

        /// <summary>
        /// Transforms a List of Guid to a string.
        /// </summary>
        /// <param name="list">Specifies the list of Guid that need to be transformed.</param>
        /// <returns>A string representing the list of Guid.</returns>
        public static string ToStringList(List<Guid> list)
        {
            // Each Guid is quoted and comma-separated, e.g. two Guids give 'g1','g2'; an empty
            // list gives an empty string.
            StringBuilder sb = new StringBuilder();
            foreach (Guid o in list)
            {
                sb.AppendFormat("'{0}',", o);
            }

            // Drops the trailing comma left by the last item.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }

        /// <summary>
        /// Returns a Guid from a SqlCommand object.
        /// </summary>
        /// <param name="cmd">Specifies the command object.</param>
        /// <returns>Guid from a SqlCommand object.</returns>
        public static Guid GetGuid(SqlCommand cmd)
        {
            // No rows (null) and a NULL first column (DBNull) map to Guid.Empty; otherwise the
            // first column's text must parse as a Guid.
            object id = cmd.ExecuteScalar();
            if (id != null && id != DBNull.Value)
                return new Guid(id.ToString());
            else
                return Guid.Empty;
        }

        /// <summary>
        /// Gets a list of Guid from executing a SqlCommand object.
        /// </summary>
        /// <param name="cmd">Specifies the command object.</param>
        /// <returns>List of Guid.</returns>
        public static List<Guid> GetGuidList(SqlCommand cmd)
        {
            List<Guid> l = new List<Guid>();
            DataSet ds = new DataSet();
            using (SqlDataAdapter da = new SqlDataAdapter())
            {
                da.SelectCommand = cmd;
                // Fill opens a closed connection and closes it again afterwards, so the command
                // may run on a closed connection.
                da.Fill(ds);
            }

            // Only the first result table's first column is read, and every value must parse as a
            // Guid.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string id = row[0].ToString();
                l.Add(new Guid(id));
            }

            return l;
        }

        /// <summary>
        /// Filles a DataTable by executing the specified SqlCommand.
        /// </summary>
        /// <param name="cmd">Spcified the SqlCommand object.</param>
        /// <returns>Filled DataTable.</returns>
        public static DataTable GetDataTable(SqlCommand cmd)
        {
            DataTable dt = new DataTable();

            using (SqlDataAdapter da = new SqlDataAdapter())
            {
                da.SelectCommand = cmd;
                // As in GetGuidList, Fill restores the connection state after filling.
                da.Fill(dt);
            }

            return dt;
        }

        /// <summary>
        /// Returns the data rows from a SqlCommand.
        /// </summary>
        /// <param name="cmd">Specifies the SqlCommand.</param>
        /// <returns>Rows of a DataTable.</returns>
        public static DataRowCollection GetDataRows(SqlCommand cmd)
        {
            return GetDataTable(cmd).Rows;
        }

        /// <summary>
        /// Returns the object instance created from a SqlCommand object.
        /// </summary>
        /// <typeparam name="T">Specifies the type of object to create.</typeparam>
        /// <param name="cmd">Specifies the SqlCommand.</param>
        /// <returns>Object instance created from a SqlCommand object.</returns>
        public static T Load<T>(SqlCommand cmd)
        {
            return Load<T>(cmd, null);
        }

        /// <summary>
        /// Returns the object instance created from a SqlCommand object.
        /// </summary>
        /// <typeparam name="T">Specifies the type of object to create.</typeparam>
        /// <param name="cmd">Specifies the SqlCommand.</param>
        /// <param name="onItemDataBound">Specifies the event handler to raise after databounding an item.</param>
        /// <returns>Object instance created from a SqlCommand object.</returns>
        public static T Load<T>(SqlCommand cmd, EventHandler<Mapping.BoundEventArgs> onItemDataBound)
        {
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                // ObjectLoader.Load maps the current row without calling Read, so the reader is
                // advanced here; no rows gives default(T).
                if (!reader.Read())
                {
                    return default(T);
                }

                // Only the first row is mapped; any further rows are dropped when the reader is
                // disposed.
                return Mapping.ObjectLoader.Load<T>(reader, null, onItemDataBound);
            }
        }

        /// <summary>
        /// Returns a List of object instance created from a SqlCommand object.
        /// </summary>
        /// <typeparam name="T">Specifies the type of object to create.</typeparam>
        /// <param name="cmd">Specifies the SqlCommand.</param>
        /// <returns>A List of object instance created from a SqlCommand object.</returns>
        public static List<T> LoadList<T>(SqlCommand cmd)
        {
            return LoadList<T>(cmd, null);
        }

        /// <summary>
        /// Returns a List of object instance created from a SqlCommand object.
        /// </summary>
        /// <typeparam name="T">Specifies the type of object to create.</typeparam>
        /// <param name="cmd">Specifies the SqlCommand.</param>
        /// <param name="onItemDataBound">Specifies the event handler to raise after databounding an item.</param>
        /// <returns>A List of object instance created from a SqlCommand object.</returns>
        public static List<T> LoadList<T>(SqlCommand cmd, EventHandler<Mapping.BoundEventArgs> onItemDataBound)
        {
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                // LoadList calls Read itself. The connection must already be open for
                // ExecuteReader, and the reader is closed once the list is built.
                return Mapping.ObjectLoader.LoadList<T>(reader, null, onItemDataBound);
            }
        }
    }
}
