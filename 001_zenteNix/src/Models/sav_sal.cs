/*
 * Database model with a Guid primary key, a required integer, and a required name capped at 30
 * characters.
 */
using System;
using SQLite.Net.Attributes;

namespace zenteNix.Models
{
    [GuidColumn("ssal_guid", null)]
    public class sav_sal : BaseModel
    {
        [PrimaryKey]
        public System.Guid ssal_guid
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        [NotNull]
        public Int32 ssal_numsal
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// NotNull plus MaxLength(30) define the column as non-null with a 30-character limit.
        /// </summary>
        [NotNull, MaxLength(30)]
        public String ssal_nom
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
    }
}
