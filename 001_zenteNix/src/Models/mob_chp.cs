/*
 * Database model whose rows pair a table name and a column name with three nullable flags, a title
 * and a default text. Values go through the inherited GetValue and SetValue helpers.
 */
using System;
using SQLite.Net.Attributes;
using Newtonsoft.Json;

namespace zenteNix.Models
{
    [GuidColumn("mchp_guid", null)]
    [DisableLog]
    public class mob_chp : BaseModel
    {
        [PrimaryKey]
        public System.Guid mchp_guid
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Nullable, so a row can leave each flag unset instead of false.
        /// </summary>
        public System.Nullable<bool> mchp_obligatoire
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        public System.Nullable<bool> mchp_visible
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        public System.Nullable<bool> mchp_lecture
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        public String mchp_title
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        public String mchp_defaut
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Indexed and limited to 50 characters, as is mchp_colonne, which speeds lookups by table
        /// and column.
        /// </summary>
        [Indexed]
        [MaxLength(50)]
        public String mchp_table
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        [Indexed]
        [MaxLength(50)]
        public String mchp_colonne
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Ignore and JsonIgnore keep this flag out of the SQLite table and out of Newtonsoft.Json
        /// output.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsFake
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
    }
}
