/*
 * Maps the kcd_ent table to a model whose values are read and written through the base class's
 * GetValue and SetValue, with kent_guid as the key. Most of its ForeignKeyJoin columns match other
 * tables on the shared succ, soc and numct triple. kcd_mvt joins back here on that same triple, so
 * changing that key means changing both files.
 */
using SQLite.Net.Attributes;
using System;

namespace zenteNix.Models
{
    [GuidColumn("kent_guid", null)]
    public class kcd_ent : BaseModel
    {
        [PrimaryKey]
        public Guid kent_guid { get => (Guid)GetValue(); set => SetValue(value); }
        public int kent_numcli { get => (int)GetValue(); set => SetValue(value); }
        /// <summary>
        /// Joins only the kcd_adl row whose kadl_code is 'l'. The next column joins the 'f' row of
        /// the same table, so the two differ only in that code filter.
        /// </summary>
        [ForeignKeyJoin(typeof(kcd_adl), "kcd_adl.kadl_succ = kcd_ent.kent_succ AND kcd_adl.kadl_soc = kcd_ent.kent_soc AND kcd_adl.kadl_numct = kcd_ent.kent_numct AND kcd_adl.kadl_code = 'l'", null, false, true)]
        public Guid? kent_kadl_guid { get => (Guid?)GetValue(); set => SetValue(value); }
        /// <summary>
        /// kcd_adl is joined a second time here, so this join is named kcd_adl2 and its condition
        /// refers to that alias, which keeps the two joins of one table apart.
        /// </summary>
        [ForeignKeyJoin(typeof(kcd_adl), "kcd_adl2.kadl_succ = kcd_ent.kent_succ AND kcd_adl2.kadl_soc = kcd_ent.kent_soc AND kcd_adl2.kadl_numct = kcd_ent.kent_numct AND kcd_adl2.kadl_code = 'f'", "kcd_adl2", false, true)]
        public Guid? kent_kadl2_guid { get => (Guid?)GetValue(); set => SetValue(value); }
        [ForeignKeyJoin(typeof(kcd_bon), "kcd_bon.kbon_succ = kcd_ent.kent_succ AND kcd_bon.kbon_soc = kcd_ent.kent_soc AND kcd_bon.kbon_numct = kcd_ent.kent_numct", null, false, true)]
        public Guid? kent_kbon_guid { get => (Guid?)GetValue(); set => SetValue(value); }
        [ForeignKeyJoin(typeof(kcd_mvt), "kcd_mvt.kmvt_succ = kcd_ent.kent_succ AND kcd_mvt.kmvt_soc = kcd_ent.kent_soc AND kcd_mvt.kmvt_numct = kcd_ent.kent_numct", null, false, false)]
        public Guid? kent_kmvt_guid { get => (Guid?)GetValue(); set => SetValue(value); }
        public string kent_soc { get => (string)GetValue(); set => SetValue(value); }
        public string kent_succ { get => (string)GetValue(); set => SetValue(value); }
        public int kent_numct { get => (int)GetValue(); set => SetValue(value); }
        [NotNull]
        [Default(0)]
        public int kent_clicompt { get => (int)GetValue(); set => SetValue(value); }
        /// <summary>
        /// Matches cli_bse on the client number alone, unlike the triple used by the kcd_adl,
        /// kcd_bon and kcd_mvt joins.
        /// </summary>
        [ForeignKeyJoin(typeof(cli_bse), "kcd_ent.kent_numcli = cli_bse.cbse_numcli", null, false, true)]
        public Guid? kent_cbse_guid { get => (Guid?)GetValue(); set => SetValue(value); }
        [ForeignKeyJoin(typeof(agr_succ), "kcd_ent.kent_succ = agr_succ.asuc_num  AND  kcd_ent.kent_soc = agr_succ.asuc_numsoc", null, false, false)]
        public Guid kent_asuc_guid { get => (Guid)GetValue(); set => SetValue(value); }
        [ForeignKeyJoin(typeof(agr_soc), "kcd_ent.kent_soc = agr_soc.asoc_num", null, false, false)]
        public Guid kent_asoc_guid { get => (Guid)GetValue(); set => SetValue(value); }
        public int kent_numresp { get => (int)GetValue(); set => SetValue(value); }
        public string kent_nomresp { get => (string)GetValue(); set => SetValue(value); }
        [ForeignKeyJoin(typeof(cli_res), "cli_res.cres_numresp = kcd_ent.kent_numresp AND cli_res.cres_numcli = kcd_ent.kent_numcli", null, false, false)]
        public Guid? kent_cres_guid { get => (Guid?)GetValue(); set => SetValue(value); }
    }

}
