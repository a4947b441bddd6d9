/*
 * Declares a persisted record type whose columns are properties, each reading and writing through
 * BaseModel's GetValue and SetValue with a key string equal to its own name. SQLite.Net attributes
 * set the primary key, non-null columns, defaults, maximum lengths and indexes. cbse_email works
 * differently: it carries a SQL query against agr_ema that is matched on cbse_numcli, and it goes
 * through GetSpecificValue and SetSpecificValue.
 */
using zenteNix.Helpers;
using zenteNix.ModelGroups;
using zenteNix.Models;
using zenteNix.ViewModels;
using MvvmHelpers;
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using System;

namespace zenteNix.Models
{
    /// <summary>
    /// The column names given to GuidColumn and IsDeletableColumn are string literals, so keep them
    /// equal to the two properties declared first when renaming.
    /// </summary>
    [GuidColumn("cbse_guid")]
    [ViewModelDelete(typeof(AccountViewModel))]
    [IsDeletableColumn("cbse_is_deletable")]
    public class cli_bse : BaseModel
    {
        [PrimaryKey]
        [NotNull]
        public Guid cbse_guid
        {
            // Every getter and setter repeats the property name as its key; keep the two equal
            // when renaming.
            get => GetValue("cbse_guid");
            set => SetValue(value, "cbse_guid");
        }

        /// <summary>
        /// Default(0) gives the column false for rows inserted without a value, and JsonIgnore
        /// leaves it out of Newtonsoft JSON serialization and deserialization.
        /// </summary>
        [NotNull]
        [Default(0)]
        [JsonIgnore]
        public bool cbse_is_deletable
        {
            get => GetValue("cbse_is_deletable");
            set => SetValue(value, "cbse_is_deletable");
        }

        /// <summary>
        /// cbse_email's query is matched on this value, so changing it changes which agr_ema rows
        /// that property reads.
        /// </summary>
        [NotNull]
        [IsIDForI80]
        public int cbse_numcli {
            get => GetValue("cbse_numcli");
            set => SetValue(value, "cbse_numcli");
        }

        [MaxLength(4)]
        public string cbse_titre {
            get => GetValue("cbse_titre");
            set => SetValue(value, "cbse_titre");
        }

        [MaxLength(30)]
        public string cbse_nomcli {
            get => GetValue("cbse_nomcli");
            set => SetValue(value, "cbse_nomcli");
        }

        [MaxLength(30)]
        public string cbse_adr1 {
            get => GetValue("cbse_adr1");
            set => SetValue(value, "cbse_adr1");
        }

        [MaxLength(30)]
        public string cbse_adr2 {
            get => GetValue("cbse_adr2");
            set => SetValue(value, "cbse_adr2");
        }

        [MaxLength(30)]
        public string cbse_nomcom {
            get => GetValue("cbse_nomcom");
            set => SetValue(value, "cbse_nomcom");
        }

        [MaxLength(30)]
        public string cbse_bureauptt {
            get => GetValue("cbse_bureauptt");
            set => SetValue(value, "cbse_bureauptt");
        }

        [MaxLength(3)]
        public string cbse_pays {
            get => GetValue("cbse_pays");
            set => SetValue(value, "cbse_pays");
        }

        /// <summary>
        /// This column and the next two each get their own single-column index.
        /// </summary>
        [Indexed]
        [MaxLength(3)]
        public string cbse_dpt {
            get => GetValue("cbse_dpt");
            set => SetValue(value, "cbse_dpt");
        }

        [Indexed]
        [MaxLength(2)]
        public string cbse_canton {
            get => GetValue("cbse_canton");
            set => SetValue(value, "cbse_canton");
        }

        [Indexed]
        [MaxLength(3)]
        public string cbse_commune {
            get => GetValue("cbse_commune");
            set => SetValue(value, "cbse_commune");
        }

        [MaxLength(9)]
        public string cbse_ptt {
            get => GetValue("cbse_ptt");
            set => SetValue(value, "cbse_ptt");
        }

        [MaxLength(18)]
        public string cbse_tel {
            get => GetValue("cbse_tel");
            set => SetValue(value, "cbse_tel");
        }

        [MaxLength(18)]
        public string cbse_telcop {
            get => GetValue("cbse_telcop");
            set => SetValue(value, "cbse_telcop");
        }

        [MaxLength(18)]
        public string cbse_telex {
            get => GetValue("cbse_telex");
            set => SetValue(value, "cbse_telex");
        }

        /// <summary>
        /// DateTime is a value type, so the column cannot hold null here even without NotNull.
        /// </summary>
        public DateTime cbse_datc {
            get => GetValue("cbse_datc");
            set => SetValue(value, "cbse_datc");
        }

        [MaxLength(15)]
        public string cbse_asstva {
            get => GetValue("cbse_asstva");
            set => SetValue(value, "cbse_asstva");
        }

        /// <summary>
        /// A one-character column that rows inserted without a value get as "N".
        /// </summary>
        [MaxLength(1)]
        [NotNull]
        [Default("N")]
        public string cbse_siege {
            get => GetValue("cbse_siege");
            set => SetValue(value, "cbse_siege");
        }

        [MaxLength(4)]
        public string cbse_groupe {
            get => GetValue("cbse_groupe");
            set => SetValue(value, "cbse_groupe");
        }

        /// <summary>
        /// Neither coordinate has attributes; an unset value reads as 0.0.
        /// </summary>
        public double cbse_longitude {
            get => GetValue("cbse_longitude");
            set => SetValue(value, "cbse_longitude");
        }

        public double cbse_latitude {
            get => GetValue("cbse_latitude");
            set => SetValue(value, "cbse_latitude");
        }

        /// <summary>
        /// The subquery picks the highest rowid among agr_ema rows whose aema_ident1n equals
        /// cbse_numcli. For example, with cbse_numcli 42 and matching rows at rowids 3 and 7, the
        /// query returns aema_adrem from rowid 7. With no matching row, MAX yields NULL, rowid =
        /// NULL matches nothing, and no address comes back.
        /// </summary>
        [SpecificFieldSQL("SELECT aema_adrem FROM agr_ema WHERE aema_ident1n = cbse_numcli AND rowid = (SELECT MAX(rowid) FROM agr_ema WHERE aema_ident1n = cbse_numcli)")]
        public string cbse_email
        {
            get => GetSpecificValue<string>("cbse_email");
            set => SetSpecificValue(value, "cbse_email");
        }
    }
}
