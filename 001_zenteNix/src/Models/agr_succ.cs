using System;

namespace zenteNix.Models
{
    /// <summary>
    /// Représentation d'un mandat particulier.
    /// Une synthèse des informations propres aux mandataires.
    /// </summary>
    [GuidColumn("asuc_guid")]
    public class agr_succ : BaseModel
    {
        /// <summary>
        /// L'identifiant unique du mandat.
        /// </summary>
        [SQLite.Net.Attributes.PrimaryKey, SQLite.Net.Attributes.NotNull]
        public Guid asuc_guid
        {
            // The key string must stay identical to the property name and the GuidColumn name, or
            // the value lands under a different entry.
            get { return GetValue("asuc_guid");  }
            set { SetValue(value, "asuc_guid"); }
        }

        /// <summary>
        /// Le numéro de la société propriétaire.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(2)]
        public string asuc_numsoc
        {
            // Unlike asoc_num, this company number may be null, so an agent need not be tied to an
            // owning company.
            get { return GetValue("asuc_numsoc"); }
            set { SetValue(value, "asuc_numsoc"); }
        }

        /// <summary>
        /// Le numéro du mandataire.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(2), SQLite.Net.Attributes.NotNull, SQLite.Net.Attributes.Indexed]
        public string asuc_num
        {
            // Indexed and NotNull because agents are looked up by this two-character number; it is
            // not unique, so several mandates may share it.
            get { return GetValue("asuc_num"); }
            set { SetValue(value, "asuc_num"); }
        }

        /// <summary>
        /// L'intitulé du mandat.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(50)]
        public string asuc_lib
        {
            get { return GetValue("asuc_lib"); }
            set { SetValue(value, "asuc_lib"); }
        }

        /// <summary>
        /// Le code BUREAU associé à la PTT mandataire.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(9)]
        public string asuc_ptt
        {
            get { return GetValue("asuc_ptt"); }
            set { SetValue(value, "asuc_ptt"); }
        }

        /// <summary>
        /// Le code du centre propriétaire du mandat.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(30)]
        public string asuc_bureauptt
        {
            get { return GetValue("asuc_bureauptt"); }
            set { SetValue(value, "asuc_bureauptt"); }
        }

        /// <summary>
        /// Le numéro de rue du mandataire.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(30)]
        public string asuc_adr1
        {
            // The three address columns each hold at most thirty characters, so longer street or
            // town names must be cut before saving.
            get { return GetValue("asuc_adr1"); }
            set { SetValue(value, "asuc_adr1"); }
        }

        /// <summary>
        /// Le nom de la rue du mandataire.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(30)]
        public string asuc_adr2
        {
            get { return GetValue("asuc_adr2"); }
            set { SetValue(value, "asuc_adr2"); }
        }

        /// <summary>
        /// Le nom de la ville du mandataire.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(30)]
        public string asuc_ville
        {
            get { return GetValue("asuc_ville"); }
            set { SetValue(value, "asuc_ville"); }
        }
    }
}
