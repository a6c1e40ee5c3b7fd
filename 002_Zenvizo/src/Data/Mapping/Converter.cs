using System;
using System.ComponentModel;

namespace Zenvizo.Data.Mapping
{
    /// <summary>
    /// Provides conversion services from one type to an other.
    /// </summary>
    internal static class Converter
    {
        /// <summary>
        /// Converts specified itemValue to the destination type.
        /// </summary>
        /// <param name="itemValue">The item value.</param>
        public static T ConvertTo<T>(object itemValue)
        {
            return (T)ConvertTo(typeof(T), itemValue);
        }

        /// <summary>
        /// Converts specified itemValue to the destination type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="itemValue">The item value.</param>
        public static object ConvertTo(Type type, object itemValue)
        {
            object finalValue = null;            
            if (itemValue != null)
            {
                // Guids are rebuilt from their string form because Convert.ChangeType cannot
                // produce a Guid.
                if (type.FullName == "System.Guid")
                {
                    finalValue = new Guid(itemValue.ToString());
                }
                else if ((Nullable.GetUnderlyingType(type) ?? type).IsEnum)
                {
                    // A nullable enum is parsed as its enum.
                    finalValue = Enum.Parse(Nullable.GetUnderlyingType(type) ?? type, itemValue.ToString());
                }
                else
                {
                    // Nullable targets convert to their underlying type, for example int? receives
                    // an int.
                    if ((type.IsGenericType) && (type.GetGenericTypeDefinition().Equals(typeof(Nullable<>))))
                    {
                        NullableConverter nullableConverter = new NullableConverter(type);
                        type = nullableConverter.UnderlyingType;
                    }
                    finalValue = Convert.ChangeType(itemValue, type);
                }
            }
            else
            {
                if (type.IsValueType)
                {
                    // Null becomes the type's default for value types, such as 0 or false;
                    // reference types stay null.
                    finalValue = Activator.CreateInstance(type);
                }
            }
            return finalValue;
        }
    }
}
