using System;

namespace zenteNix.Models
{
    /// <summary>
    /// Représentation d'un mandataire.
    /// Une synthèse des informations propres aux mandataires.
    /// </summary>
    [GuidColumn("asoc_guid")]
    public class agr_soc : BaseModel
    {
        /// <summary>
        /// L'identifiant unique du mandataire.
        /// </summary>
        [SQLite.Net.Attributes.PrimaryKey, SQLite.Net.Attributes.NotNull]
        public Guid asoc_guid
        {
            // The name passed to GetValue and SetValue must match the property and the GuidColumn
            // name, since values are stored under that string key.
            get { return GetValue("asoc_guid");  }
            set { SetValue(value, "asoc_guid"); }
        }

        /// <summary>
        /// Le numéro de la société propriétaire.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(2), SQLite.Net.Attributes.NotNull]
        public string asoc_num
        {
            // Declared NotNull, so a record without an owning company number cannot be inserted;
            // at most two characters.
            get { return GetValue("asoc_num"); }
            set { SetValue(value, "asoc_num"); }
        }

        /// <summary>
        /// L'intitulé de la société.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(50)]
        public string asoc_lib
        {
            get { return GetValue("asoc_lib"); }
            set { SetValue(value, "asoc_lib"); }
        }

        /// <summary>
        /// Le code BUREAU associé à la PTT mandataire.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(9)]
        public string asoc_ptt
        {
            // Limited to nine characters, while the centre code below allows thirty, so the two
            // are not interchangeable.
            get { return GetValue("asoc_ptt"); }
            set { SetValue(value, "asoc_ptt"); }
        }

        /// <summary>
        /// Le code du centre propriétaire du mandat.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(30)]
        public string asoc_bureauptt
        {
            get { return GetValue("asoc_bureauptt"); }
            set { SetValue(value, "asoc_bureauptt"); }
        }

        /// <summary>
        /// Le code de la devise de la société propriétaire.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(2)]
        public string asoc_devise
        {
            // Only two characters fit, so the currency is held as a short code rather than a full
            // currency name.
            get { return GetValue("asoc_devise"); }
            set { SetValue(value, "asoc_devise"); }
        }

        /// <summary>
        /// Le code du règlement proposé par défaut par la société.
        /// </summary>
        [SQLite.Net.Attributes.MaxLength(3)]
        public string asoc_codpay
        {
            get { return GetValue("asoc_codpay"); }
            set { SetValue(value, "asoc_codpay"); }
        }
    }
}
