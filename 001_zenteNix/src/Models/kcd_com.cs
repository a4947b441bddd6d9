/*
 * Holds one numbered comment line tied to kcd_ent by the same succ, soc and numct values. It has a
 * Guid primary key, and its properties are backed by the inherited GetValue and SetValue under
 * their own names.
 */
using System;
using SQLite.Net.Attributes;

namespace zenteNix.Models
{
    [GuidColumn("kcom_guid")]
    public class kcd_com : BaseModel
    {
        /// <summary>
        /// Guid généré automatiquement
        /// </summary>
        [PrimaryKey]
        public Guid kcom_guid
        {
            get { return GetValue("kcom_guid"); }
            set { SetValue(value, "kcom_guid"); }
        }
        /// <summary>
        /// The line number is a plain int with no uniqueness attribute declared here.
        /// </summary>
        public int kcom_nolign
        {
            get { return GetValue("kcom_nolign"); }
            set { SetValue(value, "kcom_nolign"); }
        }
        public string kcom_comment
        {
            get { return GetValue("kcom_comment"); }
            set { SetValue(value, "kcom_comment"); }
        }

        public int kcom_numct
        {
            get { return GetValue("kcom_numct"); }
            set { SetValue(value, "kcom_numct"); }
        }
        public string kcom_soc
        {
            get { return GetValue("kcom_soc"); }
            set { SetValue(value, "kcom_soc"); }
        }
        public string kcom_succ
        {
            get { return GetValue("kcom_succ"); }
            set { SetValue(value, "kcom_succ"); }
        }
        /// <summary>
        /// As in kcd_art, the join condition pairs all three fields with those of kcd_ent, so
        /// changing any of them changes which kcd_ent row matches.
        /// </summary>
        [ForeignKeyJoin(typeof(kcd_ent), "kcd_com.kcom_succ = kcd_ent.kent_succ AND kcd_com.kcom_soc = kcd_ent.kent_soc AND kcd_com.kcom_numct = kcd_ent.kent_numct", null, false, true)]
        public Guid kcom_kent_guid
        {
            get { return GetValue("kcom_kent_guid"); }
            set { SetValue(value, "kcom_kent_guid"); }
        }
    }
}
