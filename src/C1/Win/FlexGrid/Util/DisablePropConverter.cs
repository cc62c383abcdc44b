/*
 * Exposes an object's properties through a type converter so that single properties can turn
 * read-only depending on the object's state. GetProperties passes most properties through
 * unchanged. Where GetMethodForReadOnly finds an "Is" + name + "ReadOnly" method, the property is
 * wrapped in a ReadOnlyPropertyDescriptor. That wrapper forwards reads and writes to the
 * property's ordinary descriptor and calls the found method each time its read-only state is asked
 * for, so the answer follows the instance's state at that moment.
 */
using System;
using System.ComponentModel;

namespace C1.Win.FlexGrid.Util
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DisablePropConverter : TypeConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// The value must not be null, because its runtime type supplies the property list and the
        /// read-only lookup.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection descriptors = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(value.GetType(), attributes))
            {
                PropertyDescriptor tempProp = descriptor;
                if (DisablePropConverter.GetMethodForReadOnly(value, descriptor.Name) != null)
                {
                    // The attributes are copied so the wrapper keeps the same attributes as the
                    // descriptor it replaces.
                    Attribute[] arr = new Attribute[descriptor.Attributes.Count];
                    descriptor.Attributes.CopyTo(arr, 0);
                    tempProp = new ReadOnlyPropertyDescriptor(value, value.GetType(), descriptor.Name, descriptor.PropertyType, arr);
                }
                descriptors.Add(tempProp);
            }
            return descriptors;
        }

        private class ReadOnlyPropertyDescriptor : SimplePropertyDescriptor
        {
            private object _instance;

            public ReadOnlyPropertyDescriptor(object instance, Type componentType, string name, Type type, Attribute[] attributes)
                : base(componentType, name, type, attributes)
            {
                _instance = instance;
            }

            public override object GetValue(object component)
            {
                // Looks the property up again by name on the stored instance on every call, then
                // delegates to it with the given component.
                return TypeDescriptor.GetProperties(_instance)[this.Name].GetValue(component);
            }

            public override void SetValue(object component, object value)
            {
                TypeDescriptor.GetProperties(_instance)[this.Name].SetValue(component, value);
            }

            public override bool IsReadOnly
            {
                get
                {
                    var method = DisablePropConverter.GetMethodForReadOnly(_instance, this.Name);
                    // A method that exists but returns false leaves the property editable. It is
                    // invoked with no arguments and its result is unboxed as bool.
                    return method != null && (bool)method.Invoke(_instance, null);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static System.Reflection.MethodInfo GetMethodForReadOnly(object instance, string Name)
        {
            if (instance == null || string.IsNullOrEmpty(Name))
                return null;
            // For a property named Width the method looked up is IsWidthReadOnly. Both public and
            // non-public instance methods match.
            string methodName = "Is" + Name + "ReadOnly";
            return instance.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        }
    }
}
