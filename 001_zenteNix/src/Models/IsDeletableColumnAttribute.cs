using System;

namespace zenteNix.Models
{
    /// <summary>
    /// Names the column telling whether a row may be deleted; ModelName is optional.
    /// </summary>
    public class IsDeletableColumnAttribute : Attribute
    {
        public string FieldName
        {
            get;
            private set;
        }

        public string ModelName
        {
            get;
            private set;
        }

        public IsDeletableColumnAttribute(string fieldName, string modelName = null)
        {
            this.FieldName = fieldName;
            this.ModelName = modelName;
        }
    }
}
