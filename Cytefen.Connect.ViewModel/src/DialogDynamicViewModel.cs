using System;
using System.ComponentModel;
using System.Dynamic;
using System.Reflection;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Dynamically wrap a domain object and provide 2-way access to the domain
    /// object's simple properties.
    /// </summary>
    /// <typeparam name="T">The wrapped domain object's type.</typeparam>
    public class DialogDynamicViewModel<T> : DynamicObject, INotifyPropertyChanged where T : class
    {
        /// <summary>
        /// The domain object wrapped by this dynamic view model.
        /// </summary>
        public T WrappedDomainObject { get; set; }

        /// <returns>
        /// True if the model itself raises PropertyChanged events for which the
        /// view should refresh. If false, the view model forwards the PropertyChanged
        /// events from its wrapped domain object and also handles the
        /// <see cref="AffectsOtherPropertyAttribute"/> attribute to raise PropertyChanged
        /// events for different properties based on changes to other domain object properties.
        /// </returns>
        public bool ModelRaisesPropertyChangedEvents { get; set; }

        /// <summary>
        /// Create and instance of the DynamicViewModel class.
        /// </summary>
        /// <param name="model">The domain object wrapped by this dynamic view model.</param>
        public DialogDynamicViewModel(T model)
        {
            // The wrapped object must be non-null, because both member lookups call GetType on it.
            WrappedDomainObject = model;

            // If the model object implements the PropertyChanged event, then we will forward
            // the relevant events to the view via this dynamic view model's PropertyChanged event.
            // Otherwise, the dynamic view model itself should raise PropertyChanged events when
            // the value of one of its dynamic properties changes.
            if (model is INotifyPropertyChanged)
            {
                // The handler keeps this wrapper reachable from the model for as long as the model
                // lives. Forwarding replaces the wrapper's own raising in TrySetMember.
                ModelRaisesPropertyChangedEvents = true;
                (model as INotifyPropertyChanged).PropertyChanged += (_, args) => RaisePropertyChanged(args.PropertyName);
            }
        }

        /// <summary>
        /// Overridden DynamicObject method to indicate what value to return when the view
        /// tries to read a dynamic property. Uses reflection to get the corresponding
        /// property from the wrapped domain object.
        /// </summary>
        /// <param name="binder">DynamicObject-specific class indicating what property is being read.</param>
        /// <param name="result">The value of the property.</param>
        /// <returns>True, if the property was found and was a readable property. False otherwise.</returns>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Reflect upon the property with the given name and retrieve its value if possible.
            string propertyName = binder.Name;
            // Looks up a public property by exact name on the runtime type, not on T.
            PropertyInfo property = WrappedDomainObject.GetType().GetProperty(propertyName);

            if (property == null || !property.CanRead)
            {
                // No such property or the property doesn't have a getter.
                result = null;
                // False makes the dynamic binder report the member as missing instead of returning
                // null.
                return false;
            }

            // The property has a getter. Call it and return its value.
            result = property.GetValue(WrappedDomainObject, null);
            return true;
        }

        /// <summary>
        /// Overridden DynamicObject method to indicate what happens when a dynamic property is
        /// is set (written) in the view. Uses reflection to set the corresponidng property on the
        /// wrapped domain object.
        /// </summary>
        /// <param name="binder">DynamicObject-specific class indicating what property is being written.</param>
        /// <param name="value">The new value to be assigned to the property.</param>
        /// <returns>True, if the property was found and was a writable property. False otherwise.</returns>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Reflect upon the property with the given name and assign it the given value, if possible.
            string propertyName = binder.Name;
            PropertyInfo property = WrappedDomainObject.GetType().GetProperty(propertyName);

            // Setting an unknown or read-only property fails the same way. SetValue throws if the
            // value's type does not fit.
            if (property == null || !property.CanWrite)
            {
                // No such property or the property doesn't have a setter.
                return false;
            }

            // The property has a setter. Call it with the new value.
            property.SetValue(WrappedDomainObject, value, null);

            // If the wrapped domain object itself doesn't raise its own
            // PropertyChanged events, then we will do that here.
            // Side-note: Raising PropertyChanged for the property that changed is
            // easy, but it's cooler to also handle the AffectsOtherPropertyAttribute.
            if (!ModelRaisesPropertyChangedEvents)
            {
                // Raise PropertyChanged for the property that we just set.
                RaisePropertyChanged(propertyName);

                // Raise PropertyChanged for other properties that are affected
                // by the setting of this property.
                object[] affectsAttributes = property.GetCustomAttributes(typeof(AffectsOtherPropertyAttribute), true);
                // Inherited attributes count too. Several attributes on one property raise one
                // notification each.
                foreach (AffectsOtherPropertyAttribute affects in affectsAttributes)
                {
                    RaisePropertyChanged(affects.AffectsProperty);
                }
            }

            return true;
        }

        /// <summary>
        /// This part of the INotifyPropertyChanged interface must be manually implemented
        /// since it's not contained within the DynamicObject class.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise the PropertyChanged event for a specific property.
        /// </summary>
        /// <param name="propertyName">The name of the property that was changed.</param>
        protected virtual void RaisePropertyChanged(string propertyName = null)
        {
            // A null name tells WPF that all properties changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// PropertyAttribute that indicates that when this property changes, it affects values
    /// of the indicated other property. Accepts multiple values in constructors if a given
    /// property affects more than one other property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class AffectsOtherPropertyAttribute : Attribute
    {
        /// <summary>
        /// Create an instance of the AffectsOtherPropertyAttribute class.
        /// </summary>
        /// <param name="otherPropertyName">The name of the property affected by changes to the property that this attribute is bound to.</param>
        public AffectsOtherPropertyAttribute(string otherPropertyName)
        {
            // Stores the name without checking it. A wrong name just raises a notification nobody
            // listens to.
            AffectsProperty = otherPropertyName;
        }

        /// <summary>
        /// The name of the property affected by changes to the property that this attribute is bound to.
        /// </summary>
        public string AffectsProperty { get; }
    }
}
