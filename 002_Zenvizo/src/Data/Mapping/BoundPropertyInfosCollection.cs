using System.Collections.Specialized;

namespace Zenvizo.Data.Mapping
{
    /// <summary>
    /// Defines a collection of BoundPropertyInfos.
    /// </summary>
    public class BoundPropertyInfosCollection : NameObjectCollectionBase
    {
        /// <summary>
        /// Adds the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Add(BoundPropertyInfos parameter)
        {
            // Keyed by PropertyName, so a null name or two infos with the same property name are
            // both allowed by NameObjectCollectionBase.
            this.BaseAdd(parameter.PropertyName, parameter);
        }

        /// <summary>
        /// Removes the specified property name.
        /// </summary>
        /// <param name="propertyName">the property name.</param>
        public void Remove(string propertyName)
        {
            this.BaseRemove(propertyName);
        }

        /// <summary>
        /// Gets the <see cref="T:Zenvizo.Data.Mapping.BoundPropertyInfos"/> at the specified property name.
        /// </summary>
        public BoundPropertyInfos this[string propertyName]
        {
            get
            {
                // Returns the first entry with that name, or null when none exists.
                return (BoundPropertyInfos)this.BaseGet(propertyName);
            }
        }
    }
}
