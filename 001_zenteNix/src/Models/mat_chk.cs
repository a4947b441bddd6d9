/*
 * Defines a persisted check record whose columns are mapped to a SQLite table through attributes.
 * Every property reads and writes through the base class's GetValue and SetValue, passing its own
 * name as the key, so the property name and the key string must stay identical when a column is
 * added or renamed. The Guid columns marked with ForeignKeyJoin are paired with numeric or text
 * key columns through SQL join conditions. Creating the record from a log raises the
 * synchronisation flag before the base class does its work.
 */
using zenteNix.Enums;
using zenteNix.Helpers;
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using System;
using System.Threading;

namespace zenteNix.Models
{
    [GuidColumn("mchk_guid")]
    public class mat_chk : BaseModel
    {
        [PrimaryKey]
        public Guid mchk_guid { get { return GetValue("mchk_guid"); } set { SetValue(value, "mchk_guid"); } }

        [NotNull]
        public int mchk_id { get { return GetValue("mchk_id"); } set { SetValue(value, "mchk_id"); } }

        /// <summary>
        /// The Guid link to mat_mat is resolved through the numeric mchk_nummat rather than through
        /// the Guid itself, so mchk_nummat must hold the matching mmat_nummat.
        /// </summary>
        [ForeignKeyJoin(typeof(mat_mat), "mat_mat.mmat_nummat = mat_chk.mchk_nummat")]
        public Guid mchk_mmat_guid { get { return GetValue("mchk_mmat_guid"); } set { SetValue(value, "mchk_mmat_guid"); } }
        public int mchk_nummat { get { return GetValue("mchk_nummat"); } set { SetValue(value, "mchk_nummat"); } }
        public byte mchk_type { get { return GetValue("mchk_type"); } set { SetValue(value, "mchk_type"); } }
        public int mchk_active { get { return GetValue("mchk_active"); } set { SetValue(value, "mchk_active"); } }
        public string mchk_instruction { get { return GetValue("mchk_instruction"); } set { SetValue(value, "mchk_instruction"); } }

        [MaxLength(2)]
        public string mchk_soc { get { return GetValue("mchk_soc"); } set { SetValue(value, "mchk_soc"); } }
        public string mchk_succ { get { return GetValue("mchk_succ"); } set { SetValue(value, "mchk_succ"); } }
        public int? mchk_numct { get { return GetValue("mchk_numct"); } set { SetValue(value, "mchk_numct"); } }
        /// <summary>
        /// The kcd_ent link uses the three-part key mchk_succ, mchk_soc and mchk_numct. Because
        /// mchk_numct is nullable and SQL equality with NULL is never true, a record without a
        /// number matches no kcd_ent row.
        /// </summary>
        [ForeignKeyJoin(typeof(kcd_ent), "kcd_ent.kent_succ = mat_chk.mchk_succ AND kcd_ent.kent_soc = mat_chk.mchk_soc AND kcd_ent.kent_numct = mat_chk.mchk_numct")]
        public Guid mchk_kent_guid { get { return GetValue("mchk_kent_guid"); } set { SetValue(value, "mchk_kent_guid"); } }

        public int mchk_nolign { get { return GetValue("mchk_nolign"); } set { SetValue(value, "mchk_nolign"); } }
        /// <summary>
        /// The kcd_sou join adds the line number to the kcd_ent key, and it applies only when
        /// mchk_nummat is 0. A check that is tied to a mat_mat number therefore gets no kcd_sou
        /// link.
        /// </summary>
        [ForeignKeyJoin(typeof(kcd_sou), "kcd_sou.ksou_succ = mat_chk.mchk_succ AND kcd_sou.ksou_soc = mat_chk.mchk_soc AND kcd_sou.ksou_numct = mat_chk.mchk_numct AND kcd_sou.ksou_nolign = mat_chk.mchk_nolign and mat_chk.mchk_nummat = 0")]
        public Guid? mchk_ksou_guid { get { return GetValue("mchk_ksou_guid"); } set { SetValue(value, "mchk_ksou_guid"); } }
        public DateTime mchk_datec { get { return GetValue("mchk_datec"); } set { SetValue(value, "mchk_datec"); } }
        public string mchk_titre { get { return GetValue("mchk_titre"); } set { SetValue(value, "mchk_titre"); } }
        public DateTime mchk_datedem { get { return GetValue("mchk_datedem"); } set { SetValue(value, "mchk_datedem"); } }
        public string mchk_device { get { return GetValue("mchk_device"); } set { SetValue(value, "mchk_device"); } }
        public int mchk_fs { get { return GetValue("mchk_fs"); } set { SetValue(value, "mchk_fs"); } }
        public int mchk_pos { get { return GetValue("mchk_pos"); } set { SetValue(value, "mchk_pos"); } }

        /// <summary>
        /// This join passes extra arguments that the other joins leave out, and it links through
        /// the numeric mchk_numsal.
        /// </summary>
        [ForeignKeyJoin(typeof(sav_sal), "sav_sal.ssal_numsal = mat_chk.mchk_numsal", null, false, false)]
        public Guid? mchk_ssal_guid { get { return GetValue("mchk_ssal_guid"); } set { SetValue(value, "mchk_ssal_guid"); } }
        public int mchk_numsal { get { return GetValue("mchk_numsal"); } set { SetValue(value, "mchk_numsal"); } }
        public DateTime? mchk_debutrea { get { return GetValue("mchk_debutrea"); } set { SetValue(value, "mchk_debutrea"); } }
        public DateTime? mchk_finrea { get { return GetValue("mchk_finrea"); } set { SetValue(value, "mchk_finrea"); } }
        public DateTime? mchk_devicedaterecu { get { return GetValue("mchk_devicedaterecu"); } set { SetValue(value, "mchk_devicedaterecu"); } }
        public string mchk_noteschk { get { return GetValue("mchk_noteschk"); } set { SetValue(value, "mchk_noteschk"); } }
        public string mchk_notesmat { get { return GetValue("mchk_notesmat"); } set { SetValue(value, "mchk_notesmat"); } }

        public string mchk_signataire { get { return GetValue("mchk_signataire"); } set { SetValue(value, "mchk_signataire"); } }
        public byte[] mchk_signature { get { return GetValue("mchk_signature"); } set { SetValue(value, "mchk_signature"); } }

        public string mchk_notescli { get { return GetValue("mchk_notescli"); } set { SetValue(value, "mchk_notescli"); } }
        public int? mchk_compteur { get { return GetValue("mchk_compteur"); } set { SetValue(value, "mchk_compteur"); } }
        public string mchk_idconcl { get { return GetValue("mchk_idconcl"); } set { SetValue(value, "mchk_idconcl"); } }

        /// <summary>
        /// Only the file row that belongs to this record's table, is flagged as main and has type
        /// pdf is linked. Other attachments of the same record are ignored here.
        /// </summary>
        [ForeignKeyJoin(typeof(@file), "mat_chk.mchk_guid = file.f_fk_guid AND file.f_fk_table = 'mat_chk' AND file.f_main=1 AND file.f_type='pdf'")]
        public Guid? mchk_f_guid { get { return GetValue("mchk_f_guid"); } set { SetValue(value, "mchk_f_guid"); } }
        public int? mchk_idorigin { get { return GetValue("mchk_idorigin"); } set { SetValue(value, "mchk_idorigin"); } }

        /// <summary>
        /// The table joins to itself, so the alias mat_chk2 separates the origin row from the
        /// current one. The origin is found by its numeric id in mchk_idorigin.
        /// </summary>
        [ForeignKeyJoin(typeof(mat_chk), "mat_chk2.mchk_id = mat_chk.mchk_idorigin", "mat_chk2")]
        public Guid? mchk_guidorigin { get { return GetValue("mchk_guidorigin"); } set { SetValue(value, "mchk_guidorigin"); } }

        public bool mchk_custabsent { get { return GetValue("mchk_custabsent"); } set { SetValue(value, "mchk_custabsent"); } }

        [MaxLength(6)]
        public string mchk_niveaures { get { return GetValue("mchk_niveaures"); } set { SetValue(value, "mchk_niveaures"); } }

        public decimal? mchk_qtecarb { get { return GetValue("mchk_qtecarb"); } set { SetValue(value, "mchk_qtecarb"); } }
        public int? mchk_cumcomp { get { return GetValue("mchk_cumcomp"); } set { SetValue(value, "mchk_cumcomp"); } }


        /// <summary>
        /// This column is a local state flag: it is left out of JSON serialization, cannot be null
        /// and starts as false.
        /// </summary>
        [JsonIgnore]
        [NotNull]
        [Default(false)]
        public bool SynchroInProgress { get { return GetValue("SynchroInProgress"); } set { SetValue(value, "SynchroInProgress"); } }

        /// <summary>
        /// The flag is set before the base call, so the record is already marked as synchronising
        /// during everything the base creation does.
        /// </summary>
        public override void CreateFromLog(Log log, CancellationToken token)
        {
            SynchroInProgress = true;
            base.CreateFromLog(log, token);
        }

        /// <summary>
        /// The byte type is compared with the enum cast to int. Only stock checks get
        /// mchk_custabsent forced to true, and every other type keeps its current value.
        /// </summary>
        protected override void SetDefaultValue()
        {
            if (mchk_type == (int)eCheckType.StockCheck)
                mchk_custabsent = true;
        }
    }
}
