/*
 * Attribute that records a column name and an optional model name; the parameterless form takes
 * the column through the IsDeletableColumnName named argument, which reads and writes FieldName.
 */
using System;

namespace zenteNix.Models
{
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

        /// <summary>
        /// Same as FieldName, for the parameterless form.
        /// </summary>
        public string IsDeletableColumnName
        {
            get { return FieldName; }
            set { FieldName = value; }
        }

        public IsDeletableColumnAttribute()
        {
        }

        /// <summary>
        /// modelName stays null when it is omitted.
        /// </summary>
        public IsDeletableColumnAttribute(string fieldName, string modelName = null)
        {
            this.FieldName = fieldName;
            this.ModelName = modelName;
        }
    }
}
