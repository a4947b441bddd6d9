using System.Reflection;

namespace solbeRel
{
    public static class Extensions
    {
        /// <summary>
        /// Removes the trailing white space of every public settable string property.
        /// </summary>
        public static void TrimEndValues(object o)
        {
            foreach (PropertyInfo property in o.GetType().GetProperties())
            {
                if (property.PropertyType == typeof(string) && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0
                    && property.GetValue(o) is string value)
                {
                    property.SetValue(o, value.TrimEnd());
                }
            }
        }
    }
}
