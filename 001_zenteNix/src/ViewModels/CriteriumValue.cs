using System;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// A stored value: a view model by its key and type name, or a plain value with the full name
    /// of its type so it can be converted back.
    /// </summary>
    public class CriteriumValue
    {
        public Guid? Key { get; set; }

        public string ViewModelTypeName { get; set; }

        public object Value { get; set; }

        public string ValueType { get; set; }
    }
}
