using System;
using System.Linq;

namespace Shark.Extensions
{
    /// <summary>
    /// Set of extension methods for type data type.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Return name suitable string name for a type.
        /// </summary>
        public static string FriendlyName(this Type type)
        {
            if (type == typeof(int))
                return "int";
            else if (type == typeof(short))
                return "short";
            else if (type == typeof(byte))
                return "byte";
            else if (type == typeof(bool))
                return "bool";
            else if (type == typeof(long))
                return "long";
            else if (type == typeof(float))
                return "float";
            else if (type == typeof(double))
                return "double";
            else if (type == typeof(decimal))
                return "decimal";
            else if (type == typeof(string))
                return "string";

            // Generic types are shown with their arguments, for example List<int> becomes
            // System.Collections.Generic.List<int>.
            if (type.IsGenericType)
            {
                string name = type.FullName.Split(new char[] { '`' })[0];

                return name + "<" + string.Join(", ", type.GetGenericArguments().Select(x => FriendlyName(x)).ToArray()) + ">";
            }
            // For nested or open generic types FullName can be null.
            return type.FullName;

        }
        /// <summary>
        /// Truncate the string to a specified length.
        /// </summary>
        /// <param name="name">string to be truncated</param>
        /// <param name="max">length expected</param>
        public static string GetMaxLength(this string name, int max)
        {
            // A string no longer than max is returned unchanged.
            if (name.Length <= max)
                return name;
            return name.Substring(0, max);
        }
    }
}
