/*
 * Loads the library assembly once into `Library` and reaches its non-public types and members by
 * name through reflection. `Type` throws if the name is not found, `New` may use a non-public
 * parameterless constructor, and `Call` invokes static methods. `Get` reads an instance property
 * from the class or its interfaces, and `GetStatic` and `SetStatic` read and write static
 * properties. `Call` rethrows the invoked method's own exception, so tests can assert on its type.
 */
using System;
using System.Linq;
using System.Reflection;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Reaches the library's internal licence types by reflection (the library grants no friend access).
    /// </summary>
    internal static class Internals
    {
        /// <summary>
        /// Loaded by name once, when the class is first used.
        /// </summary>
        public static readonly Assembly Library = Assembly.Load("C1.Win.FlexGrid");

        public static Type Type(string name)
        {
            return Library.GetType(name, true);
        }

        public static object New(string typeName)
        {
            // The `true` argument lets `Activator` use a non-public parameterless constructor.
            return Activator.CreateInstance(Type(typeName), true);
        }

        public static object Call(Type type, string method, params object[] args)
        {
            try
            {
                return type.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
            }
            catch (TargetInvocationException ex)
            {
                // `Invoke` wraps anything the method throws; rethrowing the inner exception lets
                // callers see the method's own exception type.
                throw ex.InnerException;
            }
        }

        public static object Get(object target, string property)
        {
            // The licence classes are internal, their properties public: look on the class, then on its interfaces.
            var type = target.GetType();
            // `First` throws `InvalidOperationException` if neither the class nor any of its
            // interfaces has the property.
            var prop = type.GetProperty(property) ?? type.GetInterfaces().Select(i => i.GetProperty(property)).First(p => p != null);
            return prop.GetValue(target, null);
        }

        public static object GetStatic(Type type, string property)
        {
            return type.GetProperty(property, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null, null);
        }

        public static void SetStatic(Type type, string property, object value)
        {
            type.GetProperty(property, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value, null);
        }
    }
}
