/*
 * Builds IL methods at run time that copy properties from one type to another, and caches them as
 * delegates in a static dictionary keyed by generated names. RegisterMapping resolves property
 * pairs through GetMappingInfos. It emits a create method, which makes a new target and sets each
 * pair, and a copy method, which sets each pair on an existing target, then stores both.
 * CopyProperties and the Create overloads rebuild the same key and look up the delegate,
 * registering it on demand when autoGenerate is true. Without a registration and with autoGenerate
 * false, the dictionary indexer throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Zenvizo.Data
{
    public partial class FastCopy
    {
        /// <summary>
        /// Keys come from GetCreateMethodName or GetCopyMethodName. Values are the generic
        /// delegates stored as object and cast back to the matching delegate type on lookup.
        /// </summary>
        private static Dictionary<string, object> delegateDictionary = new Dictionary<string, object>();

        public static void RegisterMapping<TSource, TTarget>()
        {
            RegisterMapping<TSource, TTarget>(null, false);
        }
        
        public static void RegisterMapping<TSource, TTarget>(bool bidirectional)
        {
            RegisterMapping<TSource, TTarget>(null, bidirectional);
        }

        /// <summary>
        /// A null customMapping selects name matching in GetMappingInfos. When bidirectional is
        /// true, the reverse direction is registered first.
        /// </summary>
        public static void RegisterMapping<TSource, TTarget>(MappingInfo[] customMapping, bool bidirectional)
        {
            if (bidirectional)
            {
                // Stays null when no custom pairs are given, so the reverse direction also falls
                // back to name matching.
                MappingInfo[] reverseCustomMappings = null;
                if (customMapping != null)
                {
                    List<MappingInfo> mappings = new List<MappingInfo>();
                    foreach (MappingInfo mapping in customMapping)
                    {
                        mappings.Add(new MappingInfo()
                        {
                            SourceProperty = mapping.TargetProperty,
                            TargetProperty = mapping.SourceProperty
                        });
                    }
                    reverseCustomMappings = mappings.ToArray();
                }
                // Passing false here stops the reverse registration from recursing back into this
                // direction.
                RegisterMapping<TTarget, TSource>(reverseCustomMappings, false);
            }

            Type sourceType = typeof(TSource);
            Type targetType = typeof(TTarget);
            string createMethodName = GetCreateMethodName(sourceType, targetType);
            string copyMethodName = GetCopyMethodName(sourceType, targetType);
            // Unknown custom property names throw here, before any IL is emitted or anything is
            // stored.
            InternalMappingInfo[] mappingInfos = GetMappingInfos(sourceType, targetType, customMapping);

            // The final argument skips JIT visibility checks for the members the emitted code
            // touches.
            DynamicMethod createMethod = new DynamicMethod(createMethodName, typeof(TTarget), new Type[] { typeof(TSource) }, true);
            DynamicMethod copyMethod = new DynamicMethod(copyMethodName, null, new Type[] { typeof(TSource), typeof(TTarget) }, true);

            ILGenerator createMethodGenerator = createMethod.GetILGenerator();
            ILGenerator copyMethodGenerator = copyMethod.GetILGenerator();

            ConstructorInfo constructor = typeof(TTarget).GetConstructor(new Type[] { });
            // This first local holds the new target, so that each setter call and the final return
            // can reload it through Ldloc_0.
            LocalBuilder reference = createMethodGenerator.DeclareLocal(typeof(TTarget));
            createMethodGenerator.Emit(OpCodes.Newobj, constructor);
            createMethodGenerator.Emit(OpCodes.Stloc_0);

            foreach (var mappingInfo in mappingInfos)
            {
                MethodInfo getMethod = mappingInfo.SourceProperty.GetGetMethod();
                MethodInfo setMethod = mappingInfo.TargetProperty.GetSetMethod();

                // Stack trace for one pair: target, then source, then the getter replaces the
                // source with the value, and the setter consumes the target and the value, leaving
                // the stack empty.
                createMethodGenerator.Emit(OpCodes.Ldloc_0);
                createMethodGenerator.Emit(OpCodes.Ldarg_0);
                createMethodGenerator.EmitCall(OpCodes.Callvirt, getMethod, null);
                createMethodGenerator.EmitCall(OpCodes.Callvirt, setMethod, null);

                // In the copy method, argument 1 is the existing target and argument 0 is the
                // source, matching the CopyObjectDelegate parameter order.
                copyMethodGenerator.Emit(OpCodes.Ldarg_1);
                copyMethodGenerator.Emit(OpCodes.Ldarg_0);
                copyMethodGenerator.EmitCall(OpCodes.Callvirt, getMethod, null);
                copyMethodGenerator.EmitCall(OpCodes.Callvirt, setMethod, null);
            }
            createMethodGenerator.Emit(OpCodes.Ldloc_0);
            createMethodGenerator.Emit(OpCodes.Ret);
            copyMethodGenerator.Emit(OpCodes.Ret);

            // The delegate type's signature must match the parameter and return types given to
            // DynamicMethod above.
            var createFromObjectDelegate = (CreateFromObjectDelegate<TSource, TTarget>)createMethod.
                CreateDelegate(typeof(CreateFromObjectDelegate<TSource, TTarget>));
            var copyObjectDelegate = (CopyObjectDelegate<TSource, TTarget>)copyMethod.
                CreateDelegate(typeof(CopyObjectDelegate<TSource, TTarget>));

            // Both names are only ever added together below, so checking the create name is enough
            // to remove the old pair before re-registering.
            if (delegateDictionary.ContainsKey(createMethodName))
            {
                delegateDictionary.Remove(createMethodName);
                delegateDictionary.Remove(copyMethodName);
            }
            delegateDictionary.Add(createMethodName, createFromObjectDelegate);
            delegateDictionary.Add(copyMethodName, copyObjectDelegate);
        }

        /// <summary>
        /// With autoGenerate true, the first call for a type pair registers the name-matched
        /// mapping, and later calls reuse it.
        /// </summary>
        public static void CopyProperties<TSource, TTarget>(TSource source, TTarget target, bool autoGenerate)
            where TTarget : new()
        {
            string copyMethodName = GetCopyMethodName(typeof(TSource), typeof(TTarget));
            if(autoGenerate && !delegateDictionary.ContainsKey(copyMethodName))
            {
                RegisterMapping<TSource, TTarget>(null, false);
            }
            var copyMethod = (CopyObjectDelegate<TSource, TTarget>)delegateDictionary[copyMethodName];
            copyMethod(source, target);
        }

        public static TTarget Create<TSource, TTarget>(TSource source, bool autoGenerate)
            where TTarget: new()
        {
            string createMethodName = GetCreateMethodName(typeof(TSource), typeof(TTarget));
            if (autoGenerate && !delegateDictionary.ContainsKey(createMethodName))
            {
                RegisterMapping<TSource, TTarget>(null, false);
            }
            var createMethod = (CreateFromObjectDelegate<TSource, TTarget>)delegateDictionary[createMethodName];
            return createMethod(source);
        }

        /// <summary>
        /// The delegate is resolved once and then called for each element in order. An empty array
        /// yields an empty result.
        /// </summary>
        public static TTarget[] Create<TSource, TTarget>(TSource[] sources, bool autoGenerate)
            where TTarget : new()
        {
            string createMethodName = GetCreateMethodName(typeof(TSource), typeof(TTarget));
            if (autoGenerate && !delegateDictionary.ContainsKey(createMethodName))
            {
                RegisterMapping<TSource, TTarget>(null, false);
            }
            var createMethod = (CreateFromObjectDelegate<TSource, TTarget>)delegateDictionary[createMethodName];
            List<TTarget> targets=new List<TTarget>();
            foreach (var source in sources)
            {
                var target = createMethod(source);
                targets.Add(target);
            }
            return targets.ToArray();
        }

        /// <summary>
        /// Custom pairs are used alone and in the given order. Otherwise, each public source
        /// property is compared against each public target property, using the rule in the comment
        /// below.
        /// </summary>
        private static InternalMappingInfo[] GetMappingInfos(Type sourceType, Type targetType, MappingInfo[] customMapping)
        {
            List<InternalMappingInfo> mappingInfos = new List<InternalMappingInfo>();
            if (customMapping != null)
            {
                foreach (var mapping in customMapping)
                {
                    var sourceProperty = sourceType.GetProperty(mapping.SourceProperty);
                    var targetProperty = targetType.GetProperty(mapping.TargetProperty);

                    // GetProperty returns null for a name that is not found, so a misspelled
                    // custom name ends registration here.
                    if(sourceProperty == null || targetProperty == null)
                    {
                        throw new InvalidOperationException("Cutom mapped property name could not be null");
                    }
                    mappingInfos.Add(new InternalMappingInfo()
                    {
                        SourceProperty = sourceProperty,
                        TargetProperty = targetProperty
                    });
                }
            }
            else
            {
                Type stringType = typeof(string);
                var sourceProperties = sourceType.GetProperties();
                var targetProperties = targetType.GetProperties();
                foreach (var sp in sourceProperties)
                {
                    foreach (var tp in targetProperties)
                    {
                        // Name matching only copies properties with the same name, a public getter
                        // and setter, and exactly the same type, where that type is a value type, an
                        // enum or string and is public or nested public. Reference types other than
                        // string are skipped.
                        if (sp.Name == tp.Name &&
                            sp.GetGetMethod() != null &&
                            tp.GetSetMethod() != null &&
                            ((sp.PropertyType.IsPublic && tp.PropertyType.IsPublic) ||
                            (sp.PropertyType.IsNestedPublic && tp.PropertyType.IsNestedPublic)) &&
                            sp.PropertyType == tp.PropertyType &&
                            ((sp.PropertyType.IsEnum && tp.PropertyType.IsEnum) ||
                            (sp.PropertyType.IsValueType && tp.PropertyType.IsValueType) ||
                            (sp.PropertyType == stringType && tp.PropertyType == stringType)))
                        {
                            mappingInfos.Add(new InternalMappingInfo()
                            {
                                SourceProperty = sp,
                                TargetProperty = tp
                            });
                        }
                    }
                }
            }
            return mappingInfos.ToArray();
        }

        private static string GetCreateMethodName(Type sourceType, Type targetType)
        {
            // Example: source Shop.Order and target Shop.Dto+Line give
            // "Create_Shop_Order_Shop_Dto_Line", because both '.' and '+' become '_'.
            return String.Format("Create_{0}_{1}", sourceType.FullName, targetType.FullName).Replace(".","_").Replace("+","_");
        }

        private static string GetCopyMethodName(Type sourceType, Type targetType)
        {
            // Uses the same scheme as the create name but with a "Copy_" prefix, so the create and
            // copy entries for one pair never share a key.
            return String.Format("Copy_{0}_{1}", sourceType.FullName, targetType.FullName).Replace(".","_").Replace("+","_");
        }
    }
}
