using System;
using System.Reflection;

namespace Zalvalin.Basics
{
    /// <summary>
    /// Reflection helpers over the public properties of a type.
    /// </summary>
    public static class TypeUtil
    {
        /// <summary>
        /// The names of the public instance properties of type; with writableOnly only those that
        /// can be set.
        /// </summary>
        public static FieldList GetFields(Type type, bool writableOnly = false)
        {
            FieldList list = new FieldList();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0) continue;
                if (writableOnly && !property.CanWrite) continue;
                if (!list.Contains(property.Name)) list.Add(property.Name);
            }
            return list;
        }

        public static object GetValue(object item, string name)
        {
            return item.GetType().GetProperty(name).GetValue(item, null);
        }
    }
}
