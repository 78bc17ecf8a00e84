using System;
using System.ComponentModel;

namespace Solrilor.Controls
{
    /// <summary>
    /// Provides a description of an abstract class. 
    /// </summary>
    /// <typeparam name="TAbstract">The type of the abstract class.</typeparam>
    /// <typeparam name="TBase">The type of the implementing class.</typeparam>
    public class AbstractControlDescriptionProvider<TAbstract, TBase> : TypeDescriptionProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractControlDescriptionProvider{TAbstract, TBase}"/> class.
        /// </summary>
        public AbstractControlDescriptionProvider()
            : base(TypeDescriptor.GetProvider(typeof(TAbstract)))
        {
        }

        /// <summary>
        /// Resolves an implementing type according to abstract type.
        /// </summary>
        /// <param name="objectType">The type of the abstract class.</param>
        /// <param name="instance">A reference to the abstract object. It may be <c>null</c>.</param>
        /// <returns>
        /// The type of the implementing class.
        /// </returns>
        public override Type GetReflectionType(Type objectType, object instance)
        {
            // Only exactly TAbstract is redirected. Any other type goes to the provider that was
            // registered before this one.
            if (objectType == typeof(TAbstract))
                return typeof(TBase);
            return base.GetReflectionType(objectType, instance);
        }

        public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
        {
            if (objectType == typeof(TAbstract))
            {
                // TBase must have a constructor matching argTypes, because it is created in place
                // of the abstract type.
                objectType = typeof(TBase);
            }
            return base.CreateInstance(provider, objectType, argTypes, args);
        }
    }
}
