/*
 * Defines the delegate shapes that the generated create and copy methods are bound to, the
 * name-based property pair that callers pass in, and the reflection-resolved pair that is used
 * internally.
 */
using System.Reflection;

namespace Zenvizo.Data
{
    public partial class FastCopy
    {
        delegate void CopyObjectDelegate<TSource, TTarget>(TSource source, TTarget target);
        delegate TTarget CreateFromObjectDelegate<TSource, TTarget>(TSource source);

        public class MappingInfo
        {
            public string SourceProperty { get; set; }
            public string TargetProperty { get; set; }
        }

        class InternalMappingInfo
        {
            public PropertyInfo SourceProperty { get; set; }
            public PropertyInfo TargetProperty { get; set; }
        }
    }
}
