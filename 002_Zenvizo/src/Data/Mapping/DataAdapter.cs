/*
 * Fills a target object's properties from either a DataRow or an IDataReader. Without parameters,
 * LoadProperties hands the whole fill to an adapter that DataAdapterBuilder returns for the
 * target's runtime type. With a parameter collection, it loads only the properties whose entry
 * names a column. LoadProperty reads one column and uses a custom default when no value is found.
 * Otherwise it converts the value to the property type with Converter.ConvertTo and then sets the
 * property through reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Zenvizo.Data.Mapping
{
    public class DataAdapter
    {
        /// <summary>
        /// Only one of row or reader is set, depending on the constructor, and readerColumnNames
        /// exists only alongside reader.
        /// </summary>
        private object target;
        private Type targetType;
        private DataRow row;
        private IDataReader reader;
        private List<string> readerColumnNames;

        public DataAdapter(object target, DataRow row)
        {
            this.target = target;
            this.targetType = target.GetType();
            this.row = row;
        }

        public DataAdapter(object target, IDataReader reader, string[] columnNames)
        {
            this.target = target;
            this.targetType = target.GetType();
            this.reader = reader;
            // With no names given, the reader's own names are taken in ordinal order. Given names
            // are also matched by position: a name's list index is used as the reader ordinal.
            if (columnNames == null)
            {
                columnNames = new string[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    columnNames[i] = reader.GetName(i);
                }
            }
            this.readerColumnNames = new List<string>();
            this.readerColumnNames.AddRange(columnNames);
        }

        public void LoadProperties()
        {
            LoadProperties(null);
        }

        public void LoadProperties(BoundPropertyInfosCollection parameters)
        {
            if (parameters == null)
            {
                var adapter = DataAdapterBuilder.GetAdapter(targetType);
                if(this.row!=null)
                {
                    adapter.Fill(this.target, this.row);
                }
                else if (this.reader != null)
                {
                    adapter.Fill(this.target, this.reader, this.readerColumnNames);
                }
            }
            else
            {
                // Only properties listed by MappingCache are considered. Each one is looked up in
                // the parameter collection by property name.
                var propertyNames = MappingCache.GetPropertyNames(this.targetType);
                foreach (var propertyName in propertyNames)
                {
                    string dataItemName = propertyName;
                    bool useCustomDefaultValue = false;
                    object customDefaultValue = null;
                    bool hasCustomInfo = false;

                    var info = parameters[propertyName];

                    if (info != null)
                    {
                        dataItemName = info.DataColumnName;
                        useCustomDefaultValue = info.UseCustomDefaultValue;
                        customDefaultValue = info.CustomDefaultValue;
                        // A property with no entry, or with an empty column name, is skipped
                        // entirely, so the property-name default on dataItemName never gets used.
                        hasCustomInfo = !String.IsNullOrEmpty(info.DataColumnName);
                    }

                    if (hasCustomInfo)
                    {
                        LoadProperty(propertyName, dataItemName, useCustomDefaultValue, customDefaultValue);
                    }
                }
            }
        }

        public void LoadProperty(string propertyName)
        {
            LoadProperty(propertyName, propertyName, false, null);
        }


        public void LoadProperty(string propertyName, string columnName)
        {
            LoadProperty(propertyName, columnName, false, null);
        }

        public void LoadProperty(string propertyName, bool useCustomDefaultValue, object customDefaultValue)
        {
            LoadProperty(propertyName, propertyName, useCustomDefaultValue, customDefaultValue);
        }

        public void LoadProperty(string propertyName, string columnName, bool useCustomDefaultValue, object customDefaultValue)
        {
            // An unknown property name makes GetProperty return null, so the PropertyType access
            // throws.
            Type propertyType = this.targetType.GetProperty(propertyName).PropertyType;
            object value = null;
            object dataValue = null;

            if (this.row != null && !this.row.IsNull(columnName))
            {
                dataValue = this.row[columnName];
            }
            else if (this.reader != null)
            {
                // List lookup is exact and case-sensitive. A column name that is not in the list
                // leaves dataValue null.
                int index = this.readerColumnNames.IndexOf(columnName);
                // A DBNull from the reader stays null, as a null column in the row does.
                if (index != -1 && !this.reader.IsDBNull(index))
                {
                    dataValue = this.reader.GetValue(index);
                }
            }

            // The default applies whenever no value was found: a null row column, a missing reader
            // column, or a DBNull. For example, with a null Price column, true and 0m, the
            // property is set to 0m without any conversion.
            if (dataValue == null && useCustomDefaultValue)
            {
                value = customDefaultValue;
            }
            else
            {
                // Null reaches the converter when no default is requested, so ConvertTo decides
                // the value for missing data.
                value = Converter.ConvertTo(propertyType, dataValue);
            }

            this.targetType.InvokeMember(propertyName, BindingFlags.SetProperty, null, this.target, new object[] { value });
        }
    }

    /// <summary>
    /// Carries a column name and an optional default value for one property, and can be applied at
    /// most once per property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class BoundPropertyAttribute : Attribute
    {
        public string DataColumnName { get; set; }
        public bool UseCustomDefaultValue { get; set; }
        public object CustomDefaultValue { get; set; }
    }
}
