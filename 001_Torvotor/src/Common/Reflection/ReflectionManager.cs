using System;
using System.Reflection;

namespace Torvotor.Common.Reflection
{
    /// <summary>
    /// Creates objects from their type names and reads public properties by name.
    /// </summary>
    public class ReflectionManager : IReflectionManager
    {
        private static readonly ReflectionManager instance = new ReflectionManager();

        private ReflectionManager()
        {
        }

        public static ReflectionManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The name may be assembly qualified; a plain full name is looked up in every loaded
        /// assembly.
        /// </summary>
        public object CreateInstance(string typeName)
        {
            Type type = Type.GetType(typeName);
            if (type == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(typeName);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            if (type == null)
            {
                throw new TypeLoadException("ReflectionManager :: Unknown type: " + typeName);
            }
            return Activator.CreateInstance(type, true);
        }

        public object GetProperty(object instance, string name)
        {
            PropertyInfo property = instance.GetType().GetProperty(name);
            if (property == null)
            {
                throw new MissingMemberException(instance.GetType().FullName, name);
            }
            return property.GetValue(instance, null);
        }
    }
}
