/*
 * Defines a SQLite-mapped model whose every column is read and written through the base class's
 * GetValue and SetValue, keyed by column name, with two Guid columns linked to other models by
 * join conditions.
 */
using zenteNix.Helpers;
using SQLite.Net.Attributes;
using System;

namespace zenteNix.Models
{
    /// <summary>
    /// Names ksou_guid as the Guid column, the same property marked below as primary key.
    /// </summary>
    [GuidColumn("ksou_guid", null)]
    public class kcd_sou : BaseModel
    {
        [PrimaryKey]
        public Guid ksou_guid { get { return GetValue("ksou_guid"); } set { SetValue(value, "ksou_guid"); } }

        public string ksou_identite { get { return GetValue("ksou_identite"); } set { SetValue(value, "ksou_identite"); } }

        public string ksou_marqmat { get { return GetValue("ksou_marqmat"); } set { SetValue(value, "ksou_marqmat"); } }

        public string ksou_natmat { get { return GetValue("ksou_natmat"); } set { SetValue(value, "ksou_natmat"); } }

        public string ksou_typmat { get { return GetValue("ksou_typmat"); } set { SetValue(value, "ksou_typmat"); } }

        public int ksou_nolign { get { return GetValue("ksou_nolign"); } set { SetValue(value, "ksou_nolign"); } }

        public int ksou_numct { get { return GetValue("ksou_numct"); } set { SetValue(value, "ksou_numct"); } }

        public string ksou_soc { get { return GetValue("ksou_soc"); } set { SetValue(value, "ksou_soc"); } }

        public string ksou_succ { get { return GetValue("ksou_succ"); } set { SetValue(value, "ksou_succ"); } }

        /// <summary>
        /// All three column pairs must match, so a row agreeing with a kcd_ent row on succ and soc
        /// but not numct finds no join.
        /// </summary>
        [ForeignKeyJoin(typeof(kcd_ent), "kcd_sou.ksou_succ = kcd_ent.kent_succ AND kcd_sou.ksou_soc = kcd_ent.kent_soc AND kcd_sou.ksou_numct = kcd_ent.kent_numct", null, false, true)]
        public Guid ksou_kent_guid { get { return GetValue("ksou_kent_guid"); } set { SetValue(value, "ksou_kent_guid"); } }

        /// <summary>
        /// Same three-column condition against kcd_art; the two attributes differ only in target
        /// type and final flag.
        /// </summary>
        [ForeignKeyJoin(typeof(kcd_art), "kcd_sou.ksou_succ = kcd_art.kart_succ AND kcd_sou.ksou_soc = kcd_art.kart_soc AND kcd_sou.ksou_numct = kcd_art.kart_numct", null, false, false)]
        public Guid ksou_kart_guid { get { return GetValue("ksou_kart_guid"); } set { SetValue(value, "ksou_kart_guid"); } }


    }
}
