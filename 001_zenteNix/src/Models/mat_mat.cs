/*
 * Maps one table row for SQLite.Net: each property carries its column rules (primary key,
 * not-null, maximum length, index) and reads or writes its value through the GetValue and SetValue
 * members inherited from BaseModel instead of a backing field. Two Guid properties carry
 * ForeignKeyJoin attributes whose join expressions tie this row to agr_soc and agr_succ through
 * the mmat_soc and mmat_succ string columns.
 */
using SQLite.Net.Attributes;
using System;

namespace zenteNix.Models
{
    /// <summary>
    /// GuidColumn names mmat_guid, the same property marked as primary key below.
    /// </summary>
    [GuidColumn("mmat_guid")]
    public class mat_mat : BaseModel
    {
        /// <summary>
        /// Guid is a value type, so NotNull is always met; an unassigned key reads as Guid.Empty
        /// rather than null.
        /// </summary>
        [PrimaryKey, NotNull]
        public Guid mmat_guid
        {
            get => GetValue();
            set => SetValue(value);
        }
        /// <summary>
        /// As an int, this column reads as 0 when never assigned, so NotNull does not catch a
        /// missing number.
        /// </summary>
        [NotNull]
        public int mmat_nummat
        {
            get => GetValue();
            set => SetValue(value);
        }
        /// <summary>
        /// MaxLength declares the column size; a string longer than 20 characters is not cut by
        /// this property's setter.
        /// </summary>
        [MaxLength(20)]
        public string mcrm_nomdepot
        {
            get => GetValue();
            set => SetValue(value);
        }
        public decimal mcrm_pxachat
        {
            get => GetValue();
            set => SetValue(value);
        }
        public decimal mcrm_pxprepn
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(3)]
        public string mmat_affect
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(30)]
        public string mmat_comment1
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(30)]
        public string mmat_comment2
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(30)]
        public string mmat_comment3
        {
            get => GetValue();
            set => SetValue(value);
        }
        public int mmat_compteur
        {
            get => GetValue();
            set => SetValue(value);
        }
        public int mmat_cumcomp
        {
            get => GetValue();
            set => SetValue(value);
        }
        /// <summary>
        /// These DateTime columns are not nullable, so an unset date reads as DateTime.MinValue
        /// instead of null.
        /// </summary>
        public DateTime mmat_datefgar
        {
            get => GetValue();
            set => SetValue(value);
        }
        public DateTime mmat_datemser
        {
            get => GetValue();
            set => SetValue(value);
        }
        public DateTime mmat_datentr
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(30)]
        public string mmat_desi
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(2)]
        public string mmat_etstock
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(4)]
        public string mmat_marqmat
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(4)]
        public string mmat_natmat
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(1)]
        public string mmat_nouo
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(20)]
        public string mmat_numserie
        {
            get => GetValue();
            set => SetValue(value);
        }
        /// <summary>
        /// Declared as short, so values outside -32768 to 32767 cannot be stored.
        /// </summary>
        public short mmat_numver
        {
            get => GetValue();
            set => SetValue(value);
        }
        public short mmat_puis
        {
            get => GetValue();
            set => SetValue(value);
        }
        public decimal mmat_pxstd
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(12)]
        public string mmat_recalph
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(18)]
        public string mmat_reffou
        {
            get => GetValue();
            set => SetValue(value);
        }
        /// <summary>
        /// Indexed because both join expressions below match on mmat_soc.
        /// </summary>
        [MaxLength(2), Indexed]
        public string mmat_soc
        {
            get => GetValue();
            set => SetValue(value);
        }
        /// <summary>
        /// The join compares agr_soc.asoc_num with mmat_soc; this Guid column does not appear in
        /// the join condition itself.
        /// </summary>
        [ForeignKeyJoin(typeof(agr_soc), "agr_soc.asoc_num=mat_mat.mmat_soc", null, false, true)]
        public Guid mmat_asoc_guid
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(2)]
        public string mmat_succ
        {
            get => GetValue();
            set => SetValue(value);
        }
        /// <summary>
        /// Matching an agr_succ row needs both mmat_soc and mmat_succ, so changing either column
        /// changes the joined row; the last flag is false here but true on the join above.
        /// </summary>
        [ForeignKeyJoin(typeof(agr_succ), "agr_succ.asuc_numsoc = mat_mat.mmat_soc AND agr_succ.asuc_num = mat_mat.mmat_succ", null, false, false)]
        public Guid mmat_asucc_guid
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(2)]
        public string mmat_tva
        {
            get => GetValue();
            set => SetValue(value);
        }
        [MaxLength(30)]
        public string mmat_typmat
        {
            get => GetValue();
            set => SetValue(value);
        }
        /// <summary>
        /// Unlike the other string columns, mmat_numparc has no MaxLength.
        /// </summary>
        public string mmat_numparc
        {
            get => GetValue();
            set => SetValue(value);
        }
    }
}
