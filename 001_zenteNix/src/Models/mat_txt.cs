/*
 * Database model with a Guid primary key, a required integer and two optional strings, each stored
 * and read through the inherited GetValue and SetValue helpers.
 */
using System;
using SQLite.Net.Attributes;

namespace zenteNix.Models
{
    [GuidColumn("mtxt_guid", null)]
    public class mat_txt : BaseModel
        {
        [PrimaryKey, NotNull]
        public System.Guid mtxt_guid
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        [NotNull]
        public Int32 mtxt_nummat
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// This property has no NotNull attribute, so the column accepts null.
        /// </summary>
        public String mtxt_code
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        public String mtxt_comment
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
    }
}
