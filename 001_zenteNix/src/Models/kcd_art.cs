/*
 * Describes one article row stored through SQLite.Net: a Guid primary key, reference and
 * designation text, a quantity, and the numct, soc and succ values it shares with kcd_ent. Every
 * property reads and writes through the inherited GetValue and SetValue, passing its own name as
 * the key. The kart_kent_guid attribute links the row to kcd_ent by that same triple.
 */
using System;
using SQLite.Net.Attributes;

namespace zenteNix.Models
{
    /// <summary>
    /// The class attribute and the PrimaryKey property below name the same column, kart_guid.
    /// </summary>
    [GuidColumn("kart_guid")]
    public class kcd_art : BaseModel
    {
        ///// <summary>
        ///// Guid généré automatiquement
        ///// </summary>
        [PrimaryKey]
        public Guid kart_guid
        {
            get { return GetValue("kart_guid"); }
            set { SetValue(value, "kart_guid"); }
        }
        ///// <summary>
        ///// DI/Désignation Article
        ///// </summary>
        public string kart_constp
        {
            get { return GetValue("kart_constp"); }
            set { SetValue(value, "kart_constp"); }
        }
        ///// <summary>
        //// Référence Article
        ///// </summary>
        public string kart_refp
        {
            get { return GetValue("kart_refp"); }
            set { SetValue(value, "kart_refp"); }
        }
        /// <summary>
        /// Désignation Article
        /// </summary>
        public string kart_desi
        {
            get { return GetValue("kart_desi"); }
            set { SetValue(value, "kart_desi"); }
        }
        ///// <summary>
        ///// Quantite article
        ///// </summary>
        public double kart_qte
        {
            // The quantity is a double, so fractional amounts can be stored.
            get { return GetValue("kart_qte"); }
            set { SetValue(value, "kart_qte"); }
        }

        public int kart_numct
        {
            get { return GetValue("kart_numct"); }
            set { SetValue(value, "kart_numct"); }
        }
        public string kart_soc
        {
            get { return GetValue("kart_soc"); }
            set { SetValue(value, "kart_soc"); }
        }
        public string kart_succ
        {
            get { return GetValue("kart_succ"); }
            set { SetValue(value, "kart_succ"); }
        }
        /// <summary>
        /// The join text matches a kcd_ent row only when succ, soc and numct all agree. The link
        /// therefore depends on the three properties above, and changing any of them changes which
        /// kcd_ent row matches.
        /// </summary>
        [ForeignKeyJoin(typeof(kcd_ent), "kcd_art.kart_succ = kcd_ent.kent_succ AND kcd_art.kart_soc = kcd_ent.kent_soc AND kcd_art.kart_numct = kcd_ent.kent_numct", null, false, true)]
        public Guid kart_kent_guid
        {
            get { return GetValue("kart_kent_guid"); }
            set { SetValue(value, "kart_kent_guid"); }
        }
    }
}
