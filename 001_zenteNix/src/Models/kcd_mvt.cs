/*
 * Maps the kcd_mvt table, whose rows carry a line number kmvt_nolign and belong to the kcd_ent
 * record with the same succ, soc and numct triple. Its join columns lead back to that record and,
 * depending on kmvt_nummat, to either a mat_mat row or a kcd_sou row.
 */
using SQLite.Net.Attributes;
using System;

namespace zenteNix.Models
{
    [GuidColumn("kmvt_guid", null)]
    public class kcd_mvt : BaseModel
    {
        [PrimaryKey]
        public Guid kmvt_guid { get => (Guid)GetValue(); set => SetValue(value); }
        public int kmvt_nolign { get => (int)GetValue(); set => SetValue(value); }
        public int kmvt_compts { get => (int)GetValue(); set => SetValue(value); }
        public int kmvt_comptr { get => (int)GetValue(); set => SetValue(value); }
        public string kmvt_posm { get => (string)GetValue(); set => SetValue(value); }
        public int? kmvt_nummat { get => (int?)GetValue(); set => SetValue(value); }
        [ForeignKeyJoin(typeof(mat_mat), "mat_mat.mmat_nummat = kcd_mvt.kmvt_nummat", null, false, true)]
        public Guid? kmvt_mmat_guid { get => (Guid?)GetValue(); set => SetValue(value); }
        public int kmvt_numct { get => (int)GetValue(); set => SetValue(value); }
        public string kmvt_soc { get => (string)GetValue(); set => SetValue(value); }
        public string kmvt_succ { get => (string)GetValue(); set => SetValue(value); }
        [ForeignKeyJoin(typeof(kcd_ent), "kcd_mvt.kmvt_succ = kcd_ent.kent_succ AND kcd_mvt.kmvt_soc = kcd_ent.kent_soc AND kcd_mvt.kmvt_numct = kcd_ent.kent_numct", null, false, true)]
        public Guid kmvt_kent_guid { get => (Guid)GetValue(); set => SetValue(value); }
        /// <summary>
        /// Matches a kcd_sou row on the triple plus the line number only when kmvt_nummat is null.
        /// A line that has a number set is left to the mat_mat join above instead.
        /// </summary>
        [ForeignKeyJoin(typeof(kcd_sou), "kcd_mvt.kmvt_succ = kcd_sou.ksou_succ AND kcd_mvt.kmvt_soc = kcd_sou.ksou_soc AND kcd_mvt.kmvt_numct = kcd_sou.ksou_numct AND kcd_mvt.kmvt_nolign = kcd_sou.ksou_nolign AND kcd_mvt.kmvt_nummat IS NULL", null, false, true)]
        public Guid? kmvt_ksou_guid { get => (Guid?)GetValue(); set => SetValue(value); }

    }
}
