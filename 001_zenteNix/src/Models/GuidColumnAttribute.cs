using System;

namespace zenteNix.Models
{
    /// <summary>
    /// Names the model property that holds the row's guid, as on file and kcd_adl; ModelName is
    /// optional.
    /// </summary>
    public class GuidColumnAttribute : Attribute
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

        public GuidColumnAttribute(string fieldName, string modelName = null)
        {
            this.FieldName = fieldName;
            this.ModelName = modelName;
        }
    }
}
