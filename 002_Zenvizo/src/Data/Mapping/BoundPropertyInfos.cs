namespace Zenvizo.Data.Mapping
{
    /// <summary>
    /// Defines all informations needed about a property when it is defined as a bound property.
    /// </summary>
    /// <example>
    /// BoundPropertyInfos[] props = new BoundPropertyInfos[] {new BoundPropertyInfos("foo", "bar") };
    /// </example>
    public class BoundPropertyInfos
    {
        /// <summary>
        /// All fields stay null or false after the parameterless constructor until the properties
        /// are set.
        /// </summary>
        private string propertyName;
        private string dataColumnName;
        private bool useCustomDefaultValue;
        private object customDefaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Zenvizo.Data.Mapping.BoundPropertyInfos"/> class.
        /// </summary>
        public BoundPropertyInfos() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Zenvizo.Data.Mapping.BoundPropertyInfos"/> class.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="useCustomDefaultValue">if set to <c>true</c> use a custom default value.</param>
        /// <param name="customDefaultValue">The custom default value.</param>
        public BoundPropertyInfos(string propertyName, bool useCustomDefaultValue, object customDefaultValue)
            : this(propertyName, propertyName, useCustomDefaultValue, customDefaultValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Zenvizo.Data.Mapping.BoundPropertyInfos"/> class.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public BoundPropertyInfos(string propertyName)
            : this(propertyName, propertyName, false, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Zenvizo.Data.Mapping.BoundPropertyInfos"/> class.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="dataColumnName">Name of the data column.</param>
        public BoundPropertyInfos(string propertyName, string dataColumnName)
            : this(propertyName, dataColumnName, false, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Zenvizo.Data.Mapping.BoundPropertyInfos"/> class.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="dataColumnName">Name of the data column.</param>
        /// <param name="useCustomDefaultValue">if set to <c>true</c> use a custom default value.</param>
        /// <param name="customDefaultValue">The custom default value.</param>
        public BoundPropertyInfos(string propertyName, string dataColumnName, bool useCustomDefaultValue, object customDefaultValue)
        {
            // The one- and two-argument constructors pass the property name as the column name
            // too, so a property maps by default to a column of the same name.
            PropertyName = propertyName;
            DataColumnName = dataColumnName;
            // When UseCustomDefaultValue is false, CustomDefaultValue is stored but is null from
            // every chained constructor.
            UseCustomDefaultValue = useCustomDefaultValue;
            CustomDefaultValue = customDefaultValue;
        }


        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName
        {
            get { return propertyName; }
            set { propertyName = value; }
        }

        /// <summary>
        /// Gets the name of the datacolumn.
        /// </summary>
        /// <value>The name of the datacolumn.</value>
        public string DataColumnName
        {
            // Despite the summary, this property is writable as well as readable.
            get { return dataColumnName; }
            set { dataColumnName = value; }
        }

        /// <summary>
        /// Gets use custom default value.
        /// </summary>
        /// <value><c>true</c> if a custom default value must be used; otherwize, <c>false</c>.</value>
        public bool UseCustomDefaultValue
        {
            get { return useCustomDefaultValue; }
            set { useCustomDefaultValue = value; }
        }

        /// <summary>
        /// Gets the custom default value.
        /// </summary>
        /// <value>The custom default value.</value>
        public object CustomDefaultValue
        {
            // Held as object, so the value is not checked against the property's type here.
            get { return customDefaultValue; }
            set { customDefaultValue = value; }
        }
    }
}
