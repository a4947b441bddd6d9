using System;

namespace zenteNix.Models
{
    /// <summary>
    /// Représentation d'un type d'information configurable.
    /// Une synthèse des informations propres aux demandes.
    /// </summary>
    [GuidColumn("atab_guid")]
    public class agr_tab : BaseModel
    {
        /// <summary>
        /// L'identifiant unique des divers enregistrements.
        /// </summary>
        [SQLite.Net.Attributes.PrimaryKey, SQLite.Net.Attributes.Indexed, SQLite.Net.Attributes.NotNull]
        public Guid atab_guid
        {
            // The primary key is also marked Indexed, which adds a separate index on top of the
            // key.
            get { return GetValue("atab_guid"); }
            set { SetValue(value, "atab_guid"); }
        }

        /// <summary>
        /// Le nom de l'élément de type.
        /// </summary>
        [SQLite.Net.Attributes.Indexed, SQLite.Net.Attributes.MaxLength(15)]
        public string atab_nom
        {
            // Indexed so entries of one table can be selected by name; several rows share the same
            // name, one per code.
            get { return GetValue("atab_nom"); }
            set { SetValue(value, "atab_nom"); }
        }

        /// <summary>
        /// Le code de l'élément de type.
        /// </summary>
        [SQLite.Net.Attributes.Indexed, SQLite.Net.Attributes.MaxLength(6)]
        public string atab_code
        {
            // At most six characters; together with atab_nom it identifies an entry, though no
            // uniqueness is enforced here.
            get { return GetValue("atab_code"); }
            set { SetValue(value, "atab_code"); }
        }

        /// <summary>
        /// L'intitulé de l'élément de type.
        /// </summary>
        [SQLite.Net.Attributes.Indexed, SQLite.Net.Attributes.MaxLength(30)]
        public string atab_lib
        {
            get { return GetValue("atab_lib"); }
            set { SetValue(value, "atab_lib"); }
        }
    }
}
