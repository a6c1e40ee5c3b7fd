using System;
using System.Data;
using System.Collections.Generic;

namespace Zenvizo.Data.Mapping
{
    /// <summary>
    /// Provides a way of loading objects from a data reader or a data table.
    /// </summary>
    public class ObjectLoader
    {
        #region Load(DataTable)
        /// <summary>
        /// Transforms a data table to a List of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data table must be loaded.</typeparam>
        /// <param name="dt">Data table to load.</param>
        /// <returns>List of T containing all the data table values.</returns>
        public static List<T> LoadList<T>(DataTable dt)
        {
            // All overloads end in the four-argument form; a null handler raises no bound event.
            return LoadList<T>(dt, null, null);
        }

        /// <summary>
        /// Transforms a data table to a List of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data table must be loaded.</typeparam>
        /// <param name="dt">Data table to load.</param>
        /// <returns>List of T containing all the data table values.</returns>
        public static List<T> LoadList<T>(DataTable dt, EventHandler<BoundEventArgs> onItemDataBound)
        {
            // A null parameters collection is passed on as is to the data adapter.
            return LoadList<T>(dt, null, onItemDataBound);
        }


        /// <summary>
        /// Transforms a data table to a List of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data table must be loaded.</typeparam>
        /// <param name="dt">Data table to load.</param>
        /// <param name="parameters">Parameters to add to the current property info.</param>
        /// <returns>List of T containing all the data table values.</returns>
        public static List<T> LoadList<T>(DataTable dt, BoundPropertyInfosCollection parameters)
        {
            return LoadList<T>(dt, parameters, null);
        }


        /// <summary>
        /// Transforms a data table to a List of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data table must be loaded.</typeparam>
        /// <param name="dt">Data table to load.</param>
        /// <param name="parameters">Parameters to add to the current property info.</param>
        /// <returns>List of T containing all the data table values.</returns>
        public static List<T> LoadList<T>(DataTable dt, BoundPropertyInfosCollection parameters, EventHandler<BoundEventArgs> onItemDataBound)
        {
            // Create the list to return.
            List<T> data = new List<T>();

            // Get the current type.
            Type type = typeof(T);

            // If the type is not considered as a simple type then
            // reflect the object to know all it's members.
            if (MappingCache.IsBaseType(type))
            {
                // Assign the reader data fields to the entity object.
                foreach (DataRow row in dt.Rows)
                {
                    // Simple types take only the first column of each row. An empty table gives an
                    // empty list, never null.
                    data.Add(CreateBaseType<T>(row, onItemDataBound));
                }
            }
            else
            {
                // Assign the reader data fields to the entity object.
                foreach (DataRow row in dt.Rows)
                {
                    // T needs a parameterless constructor, because each row gets a new instance
                    // from Activator.CreateInstance.
                    data.Add(CreateClass<T>(type, row, parameters, onItemDataBound));
                }
            }

            // Returns the column values.
            return data;
        }
        #endregion

        #region Load(IDataReader)
        /// <summary>
        /// Transforms a data reader to a List of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data reader must be loaded.</typeparam>
        /// <param name="reader">Data reader to load.</param>
        /// <returns>List of T containing all the data reader values.</returns>
        public static List<T> LoadList<T>(IDataReader reader)
        {
            // Null column names make the full overload read them from the reader.
            return LoadList<T>(reader, null, null, null);
        }

        /// <summary>
        /// Transforms a data reader to a List of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data reader must be loaded.</typeparam>
        /// <param name="reader">Data reader to load.</param>
        /// <param name="columnNames">Names of the columns to load.</param>
        /// <returns>List of T containing all the data reader values.</returns>
        public static List<T> LoadList<T>(IDataReader reader, string[] columnNames)
        {
            // Names given here are used instead of those read from the reader.
            return LoadList<T>(reader, columnNames, null, null);
        }

        /// <summary>
        /// Transforms a data reader to a List of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data reader must be loaded.</typeparam>
        /// <param name="reader">Data reader to load.</param>
        /// <returns>List of T containing all the data reader values.</returns>
        public static List<T> LoadList<T>(IDataReader reader, string[] columnNames, EventHandler<BoundEventArgs> onItemDataBound)
        {
            // columnNames may be null; the full overload then reads them from the reader.
            return LoadList<T>(reader, columnNames, null, onItemDataBound);
        }


        /// <summary>
        /// Transforms a data reader to a List of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data reader must be loaded.</typeparam>
        /// <param name="reader">Data reader to load.</param>
        /// <param name="columnNames">Names of the columns to load.</param>
        /// <param name="parameters">Parameters to add to the current property info.</param>
        /// <returns>List of T containing all the data reader values.</returns>
        public static List<T> LoadList<T>(IDataReader reader, string[] columnNames, BoundPropertyInfosCollection parameters)
        {
            return LoadList<T>(reader, columnNames, parameters, null);
        }


        /// <summary>
        /// Transforms a data reader to a List of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data reader must be loaded.</typeparam>
        /// <param name="reader">Data reader to load.</param>
        /// <param name="columnNames">Names of the columns to load.</param>
        /// <param name="parameters">Parameters to add to the current property info.</param>
        /// <returns>List of T containing all the data reader values.</returns>
        public static List<T> LoadList<T>(IDataReader reader, string[] columnNames, BoundPropertyInfosCollection parameters, EventHandler<BoundEventArgs> onItemDataBound)
        {
            // Create the list to return.
            List<T> data = new List<T>();

            // Get the current type.
            Type type = typeof(T);

            // If the type is not considered as a simple type then
            // reflect the object to know all it's members.
            if (MappingCache.IsBaseType(type))
            {
                // Assign the reader data fields to the entity object.
                while (reader.Read())
                {
                    // The loop calls Read itself, so the reader must be before the first row. On
                    // return it is past the last row.
                    data.Add(CreateBaseType<T>(reader, onItemDataBound));
                }
            }
            else
            {
                // Caller-supplied names are used as given and are not checked against the reader.
                if (columnNames == null)
                {
                    // Column names belong to the result set, so they are read once and shared by
                    // every row.
                    columnNames = GetColumnNames(reader);
                }

                // Each row gets a new instance and its own adapter, and the handler sees each
                // object right after it is filled.
                while (reader.Read())
                {
                    data.Add(CreateClass<T>(type, reader, columnNames, parameters, onItemDataBound));
                }
            }

            // Returns the column values.
            return data;
        }
        #endregion

        #region Load(DataRow)
        /// <summary>
        /// Transforms a DataRow to an instance of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data row must be loaded.</typeparam>
        /// <param name="row">Data row to load.</param>
        /// <returns>Instance of T containing all the data row values.</returns>
        public static T Load<T>(DataRow row)
        {
            return Load<T>(row, null, null);
        }


        /// <summary>
        /// Transforms a DataRow to an instance of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data row must be loaded.</typeparam>
        /// <param name="row">Data row to load.</param>
        /// <returns>Instance of T containing all the data row values.</returns>
        public static T Load<T>(DataRow row, EventHandler<BoundEventArgs> onItemDataBound)
        {
            return Load<T>(row, null, onItemDataBound);
        }

        /// <summary>
        /// Transforms a DataRow to an instance of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data row must be loaded.</typeparam>
        /// <param name="row">Data row to load.</param>
        /// <param name="parameters">Parameters to add to the current property info.</param>
        /// <returns>Instance of T containing all the data row values.</returns>
        public static T Load<T>(DataRow row, BoundPropertyInfosCollection parameters)
        {
            return Load<T>(row, parameters, null);
        }



        /// <summary>
        /// Transforms a DataRow to an instance of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data row must be loaded.</typeparam>
        /// <param name="row">Data row to load.</param>
        /// <param name="parameters">Parameters to add to the current property info.</param>
        /// <returns>Instance of T containing all the data row values.</returns>
        public static T Load<T>(DataRow row, BoundPropertyInfosCollection parameters, EventHandler<BoundEventArgs> onItemDataBound)
        {
            // Get the current type.
            Type type = typeof(T);

            // If the type is not considered as a simple type then
            // reflect the object to know all it's members.
            if (MappingCache.IsBaseType(type))
            {
                // Only the first column is converted; a null row or a DBNull first column yields
                // default(T).
                return CreateBaseType<T>(row, onItemDataBound);
            }
            else
            {
                return CreateClass<T>(type, row, parameters, onItemDataBound);
            }
        }
        #endregion

        #region Load(IDataReader)
        /// <summary>
        /// Transforms a DataReader to an instance of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data reader must be loaded.</typeparam>
        /// <param name="reader">Data reader to load.</param>
        /// <returns>Instance of T containing all the data reader values.</returns>
        public static T Load<T>(IDataReader reader)
        {
            // The reader must already be positioned on a row; this overload never advances it.
            return Load<T>(reader, null, null, null);
        }


        /// <summary>
        /// Transforms a DataReader to an instance of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data reader must be loaded.</typeparam>
        /// <param name="reader">Data reader to load.</param>
        /// <param name="columnNames">Names of the columns to load.</param>
        /// <returns>Instance of T containing all the data reader values.</returns>
        public static T Load<T>(IDataReader reader, string[] columnNames)
        {
            return Load<T>(reader, columnNames, null, null);
        }


        /// <summary>
        /// Transforms a DataReader to an instance of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data reader must be loaded.</typeparam>
        /// <param name="reader">Data reader to load.</param>
        /// <param name="columnNames">Names of the columns to load.</param>
        /// <returns>Instance of T containing all the data reader values.</returns>
        public static T Load<T>(IDataReader reader, string[] columnNames, EventHandler<BoundEventArgs> onItemDataBound)
        {
            return Load<T>(reader, columnNames, null, onItemDataBound);
        }


        /// <summary>
        /// Transforms a DataReader to an instance of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data reader must be loaded.</typeparam>
        /// <param name="reader">Data reader to load.</param>
        /// <param name="columnNames">Names of the columns to load.</param>
        /// <param name="parameters">Parameters to add to the current property info.</param>
        /// <returns>Instance of T containing all the data reader values.</returns>
        public static T Load<T>(IDataReader reader, string[] columnNames, BoundPropertyInfosCollection parameters)
        {
            return Load<T>(reader, columnNames, parameters, null);
        }


        /// <summary>
        /// Transforms a DataReader to an instance of T.
        /// </summary>
        /// <typeparam name="T">Type of object in which the data reader must be loaded.</typeparam>
        /// <param name="reader">Data reader to load.</param>
        /// <param name="columnNames">Names of the columns to load.</param>
        /// <param name="parameters">Parameters to add to the current property info.</param>
        /// <returns>Instance of T containing all the data reader values.</returns>
        public static T Load<T>(IDataReader reader, string[] columnNames, BoundPropertyInfosCollection parameters, EventHandler<BoundEventArgs> onItemDataBound)
        {
            // Get the current type.
            Type type = typeof(T);

            // If the type is not considered as a simple type then
            // reflect the object to know all it's members.
            if (MappingCache.IsBaseType(type))
            {
                // Load does not call Read, so the reader must already be on the row to map, as
                // DataHelper.Load arranges.
                return CreateBaseType<T>(reader, onItemDataBound);
            }
            else
            {
                if (columnNames == null)
                {
                    columnNames = GetColumnNames(reader);
                }
                // Same mapping as one iteration of LoadList, without advancing the reader.
                return CreateClass<T>(type, reader, columnNames, parameters, onItemDataBound);
            }
        }
        #endregion

        #region DataTable
        /// <summary>
        /// Creates a new instance of T.
        /// </summary>
        /// <typeparam name="T">Type of object to create.</typeparam>
        /// <param name="type">Type of object to create.</param>
        /// <param name="row">Data row to load.</param>
        /// <returns>Instance containing the data row values.</returns>
        private static T CreateClass<T>(Type type, DataRow row, BoundPropertyInfosCollection parameters, EventHandler<BoundEventArgs> onItemDataBound)
        {
            // Create and initialize the return object instance.
            T data = (T)Activator.CreateInstance(type);

            // Create the corresponding data adapter.
            DataAdapter adapter = new DataAdapter(data, row);

            // Assign the data row fields to the entity.
            adapter.LoadProperties(parameters);

            // Raise the bound event if needed
            if (onItemDataBound != null)
            {
                // The handler runs after the properties are set and gets a null sender, so it sees
                // the loaded object together with the row and can read other columns of it.
                BoundEventArgs args = new BoundEventArgs(row, data);
                onItemDataBound(null, args);
            }


            // Return the class with loaded values.
            return data;
        }

        /// <summary>
        /// Creates a new instance of T
        /// </summary>
        /// <typeparam name="T">Type of object to create.</typeparam>
        /// <param name="row">Data row to load.</param>
        /// <returns>Instance containing the data row values.</returns>
        private static T CreateBaseType<T>(DataRow row, EventHandler<BoundEventArgs> onItemDataBound)
        {
            T data = default(T);

            // A null row or a DBNull first column leaves default(T), e.g. 0 for int, and the
            // converter is not called.
            if (row != null && !row.IsNull(0))
            {
                data = Converter.ConvertTo<T>(row[0]);
            }

            if (onItemDataBound != null)
            {
                // Raised even when data is still default(T), so handlers see every row.
                BoundEventArgs args = new BoundEventArgs(row, data);
                onItemDataBound(null, args);
            }

            //Return data
            return data;
        }
        #endregion

        #region Reader
        /// <summary>
        /// Creates a new instance of T.
        /// </summary>
        /// <typeparam name="T">Type of class in which the data reader must be loaded.</typeparam>
        /// <param name="reader">DataReader containing the data.</param>
        /// <param name="columnNames">Names of the columns to load.</param>
        /// <param name="parameters">Parameters to add to the current property info.</param>
        /// <returns>The instance containing the data reader values.</returns>
        private static T CreateClass<T>(Type type, IDataReader reader, string[] columnNames, BoundPropertyInfosCollection parameters, EventHandler<BoundEventArgs> onItemDataBound)
        {
            // Create and initialize the return object instance.
            T data = (T)Activator.CreateInstance(type);

            // Create the corresponding data adapter.
            DataAdapter adapter = new DataAdapter(data, reader, columnNames);

            // Assign the data row fields to the entity.
            adapter.LoadProperties(parameters);

            // Raise the bound event if needed
            if (onItemDataBound != null)
            {
                // The reader is still on the current row here, so the handler may read any column
                // of it.
                BoundEventArgs args = new BoundEventArgs(reader, data);
                onItemDataBound(null, args);
            }

            // Return the class with loaded values.
            return data;
        }

        /// <summary>
        /// Creates a new instance of T.
        /// </summary>
        /// <typeparam name="T">Type of simple object in which the data reader must be loaded.</typeparam>
        /// <param name="reader">DataReader containing the data.</param>
        /// <returns>The instance containing the data row values.</returns>
        private static T CreateBaseType<T>(IDataReader reader, EventHandler<BoundEventArgs> onItemDataBound)
        {
            T data = default(T);

            // A null reader or a DBNull first column leaves default(T), as the DataRow path does;
            // the handler is still raised.
            if (reader != null && !reader.IsDBNull(0))
            {
                data = Converter.ConvertTo<T>(reader.GetValue(0));
            }

            if (onItemDataBound != null)
            {
                BoundEventArgs args = new BoundEventArgs(reader, data);
                onItemDataBound(null, args);
            }

            //Return data
            return data;
        }
        #endregion

        private static string[] GetColumnNames(IDataReader reader)
        {
            // Names are stored by ordinal, e.g. SELECT Id, Name gives { "Id", "Name" }.
            string[] colNames = new string[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                colNames[i] = reader.GetName(i);
            }

            return colNames;
        }
    }
}
