/*
 * Holds one record with a signatory, exit and return dates with separate text hour fields, and the
 * same numct, soc and succ fields carried by the other models here. Its Guid key is marked both by
 * the class attribute and by PrimaryKey. Each property stores its value through the inherited
 * GetValue and SetValue under its own name.
 */
using System;
using SQLite.Net.Attributes;

namespace zenteNix.Models
{
    [GuidColumn("kbon_guid")]
    public class kcd_bon : BaseModel
    {
        /// <summary>
        /// Guid généré automatiquement
        /// </summary>
        [PrimaryKey]
        public Guid kbon_guid
        {
            get { return GetValue("kbon_guid"); }
            set { SetValue(value, "kbon_guid"); }
        }
        /// <summary>
        /// Signataire
        /// </summary>
        public string kbon_signataire
        {
            get { return GetValue("kbon_signataire"); }
            set { SetValue(value, "kbon_signataire"); }
        }
        /// <summary>
        /// Date de sortie
        /// </summary>
        public DateTime kbon_datesor
        {
            get { return GetValue("kbon_datesor"); }
            set { SetValue(value, "kbon_datesor"); }
        }
        /// <summary>
        /// Date de retour
        /// </summary>
        public DateTime kbon_dateret
        {
            get { return GetValue("kbon_dateret"); }
            set { SetValue(value, "kbon_dateret"); }
        }

        /// <summary>
        /// The hour is kept as a string apart from the DateTime date, so the date and the hour are
        /// read and written independently of each other.
        /// </summary>
        public string kbon_heuresor
        {
            get { return GetValue("kbon_heuresor"); }
            set { SetValue(value, "kbon_heuresor"); }
        }

        public string kbon_heureret
        {
            get { return GetValue("kbon_heureret"); }
            set { SetValue(value, "kbon_heureret"); }
        }

        /// <summary>
        /// Unlike kcd_art and kcd_com, this model declares no ForeignKeyJoin on its numct, soc and
        /// succ values.
        /// </summary>
        public int kbon_numct
        {
            get { return GetValue("kbon_numct"); }
            set { SetValue(value, "kbon_numct"); }
        }
        public string kbon_soc
        {
            get { return GetValue("kbon_soc"); }
            set { SetValue(value, "kbon_soc"); }
        }
        public string kbon_succ
        {
            get { return GetValue("kbon_succ"); }
            set { SetValue(value, "kbon_succ"); }
        }
    }
}
