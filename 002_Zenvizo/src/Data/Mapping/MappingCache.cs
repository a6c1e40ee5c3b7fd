/*
 * Caches per-type reflection results for mapping: public property names, whether a type carries
 * BoundClassAttribute, and each property's column binding. Every public getter indexes a Cache by
 * the type's assembly-qualified name. Each cache's ItemLoad handler rebuilds its item from that
 * key alone: it resolves the name back to a Type with Type.GetType and runs the matching Internal
 * method. Building the column bindings reads the bound-state cache, so the two caches work
 * together.
 */
using System;
using System.Collections.Generic;

namespace Zenvizo.Data.Mapping
{
    internal static class MappingCache
    {
        /// <summary>
        /// The handlers are attached here, before any getter can be called.
        /// </summary>
        static MappingCache()
        {
            bindingInfosCache = new Cache<BoundPropertyInfosCollection>(10);
            bindingInfosCache.ItemLoad += new EventHandler<CacheItemLoadEventArgs<BoundPropertyInfosCollection>>(bindingInfosCache_ItemLoad);

            bindingStateCache = new Cache<BoundState>(10);
            bindingStateCache.ItemLoad += new EventHandler<CacheItemLoadEventArgs<BoundState>>(bindingStateCache_ItemLoad);

            propertyNamesCache = new Cache<string[]>(10);
            propertyNamesCache.ItemLoad += new EventHandler<CacheItemLoadEventArgs<string[]>>(propertyNamesCache_ItemLoad);
        }

        static Cache<BoundPropertyInfosCollection> bindingInfosCache;
        static Cache<BoundState> bindingStateCache;
        static Cache<string[]> propertyNamesCache;

        #region Cache Events

        static void propertyNamesCache_ItemLoad(object sender, CacheItemLoadEventArgs<string[]> e)
        {
            Type t = Type.GetType(e.Key);
            e.Item = InternalGetPropertyNames(t);
        }

        static void bindingStateCache_ItemLoad(object sender, CacheItemLoadEventArgs<BoundState> e)
        {
            Type t = Type.GetType(e.Key);
            e.Item = InternalGetBoundClassState(t);
        }

        static void bindingInfosCache_ItemLoad(object sender, CacheItemLoadEventArgs<BoundPropertyInfosCollection> e)
        {
            Type t = Type.GetType(e.Key);
            e.Item = InternalGetBoundPropertyInfos(t);
        }

        #endregion Cache Events

        /// <summary>
        /// Anything but a non-array class counts as base: int and interfaces give true, int[] gives
        /// true through IsArray, string is added by name, and an ordinary class gives false.
        /// </summary>
        public static bool IsBaseType(Type type)
        {
            return !(type.IsClass && !type.IsArray) || type.FullName == "System.String";
        }

        public static BoundState GetBoundClassState(Type type)
        {
            // The assembly-qualified name is used as the key because the ItemLoad handlers turn it
            // back into a Type; the other two getters work the same way.
            return bindingStateCache[type.AssemblyQualifiedName];
        }

        public static BoundPropertyInfosCollection GetBoundPropertyInfos(Type type)
        {
            return bindingInfosCache[type.AssemblyQualifiedName];
        }

        public static string[] GetPropertyNames(Type type)
        {
            return propertyNamesCache[type.AssemblyQualifiedName];
        }

        private static string[] InternalGetPropertyNames(Type type)
        {
            var propertyInfos = type.GetProperties();
            List<string> propertyNames = new List<string>();
            foreach (var propertyInfo in propertyInfos)
            {
                propertyNames.Add(propertyInfo.Name);
            }

            return propertyNames.ToArray();
        }

        private static BoundState InternalGetBoundClassState(Type type)
        {
            // Base types are never bound, whatever attributes they carry.
            if (IsBaseType(type))
            {
                return BoundState.NotBoundClass;
            }

            // Inherit is true, so the attribute on a base class also marks its derived classes.
            var attrs = type.GetCustomAttributes(typeof(BoundClassAttribute), true);
            return (attrs.Length > 0) ? BoundState.BoundClass : BoundState.NotBoundClass;
        }

        private static BoundPropertyInfosCollection InternalGetBoundPropertyInfos(Type type)
        {
            BoundPropertyInfosCollection properties = new BoundPropertyInfosCollection();

            // Base types such as int or string get an empty collection, so no properties are
            // mapped for them.
            if (IsBaseType(type))
                return properties;

            bool boundClass = GetBoundClassState(type) == BoundState.BoundClass;

            var propInfos = type.GetProperties();
            foreach (var propInfo in propInfos)
            {
                BoundPropertyInfos bpi = new BoundPropertyInfos();
                bpi.PropertyName = propInfo.Name;

                if (boundClass)
                {
                    // In a bound class, only properties with BoundPropertyAttribute get a column
                    // name; the others are still added, with only PropertyName set.
                    var attributes = propInfo.GetCustomAttributes(typeof(BoundPropertyAttribute), false);
                    if (attributes.Length > 0)
                    {
                        BoundPropertyAttribute bpa = attributes[0] as BoundPropertyAttribute;
                        // A null DataColumnName falls back to the property name: property Id whose
                        // attribute gives no column name maps to column Id.
                        bpi.DataColumnName = bpa.DataColumnName == null ? propInfo.Name : bpa.DataColumnName;
                        bpi.UseCustomDefaultValue = bpa.UseCustomDefaultValue;
                        bpi.CustomDefaultValue = bpa.CustomDefaultValue;
                    }
                }
                else
                {
                    // An unbound class maps every public property to a column of the same name,
                    // with no custom default.
                    bpi.DataColumnName = propInfo.Name;
                    bpi.UseCustomDefaultValue = false;
                    bpi.CustomDefaultValue = null;
                }

                properties.Add(bpi);
            }

            return properties;
        }
    }
}
