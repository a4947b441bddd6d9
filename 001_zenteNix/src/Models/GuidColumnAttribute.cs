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

        /// <summary>
        /// Same as FieldName, for the parameterless form.
        /// </summary>
        public string GuidColumnAccessor
        {
            get { return FieldName; }
            set { FieldName = value; }
        }

        public GuidColumnAttribute()
        {
        }

        /// <summary>
        /// sourceTable names the table holding the column, as modelName does.
        /// </summary>
        public GuidColumnAttribute(string fieldName, string modelName = null, string sourceTable = null)
        {
            this.FieldName = fieldName;
            this.ModelName = modelName ?? sourceTable;
        }
    }
}
