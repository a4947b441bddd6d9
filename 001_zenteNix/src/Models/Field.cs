/*
 * Splits a join term such as "client.c_guid" into a table name and a column name, or keeps the
 * whole trimmed term as a literal Value.
 */
using System;

namespace zenteNix.Models
{
    public class Field
    {
        public Field(string tableField)
        {
            var fieldTerms = tableField.Split('.');
            // A term needs exactly one dot: "a.b" gives Table "a" and Name "b", while "a.b.c" or
            // "1" goes to Value and leaves Table and Name null.
            if (fieldTerms.Length == 2)
            {
                this.Table = fieldTerms[0].Trim();
                this.Name = fieldTerms[1].Trim();
            }
            else
            {
                this.Value = tableField.Trim();
            }
        }

        public string Table { get; private set; }

        public string Name { get; private set; }

        public string Value { get;  set; }
    }
}
