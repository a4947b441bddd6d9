/*
 * Maps one SQLite.Net table row whose values sit behind BaseModel's GetValue and SetValue, keyed
 * by each column's name. mfvn_guid is the primary key, mfvn_nummat is a required integer, and
 * mfvn_mmat_guid carries a join to mat_mat on mmat_nummat equal to mfvn_nummat. The remaining
 * columns are optional dates and length-capped strings.
 */
using System;
using System.Linq.Expressions;
using SQLite.Net.Attributes;

namespace zenteNix.Models
{
	[GuidColumn("mfvn_guid")]
	public class mat_fvn : BaseModel
	{
		/// <summary>
		/// In each accessor, the string passed to GetValue and SetValue equals the property name,
		/// so renaming a property means changing that string as well.
		/// </summary>
		[PrimaryKey, NotNull]
		public System.Guid mfvn_guid { get => GetValue("mfvn_guid"); set => SetValue(value, "mfvn_guid"); }

		/// <summary>
		/// A non-nullable int, so it cannot hold null, unlike the nullable mfvn_mmat_guid beside
		/// it.
		/// </summary>
		[NotNull]
		public int mfvn_nummat { get => GetValue("mfvn_nummat"); set => SetValue(value, "mfvn_nummat"); }

		/// <summary>
		/// The join condition ties this Guid to the mat_mat row whose mmat_nummat equals
		/// mfvn_nummat, so mfvn_nummat is the value that links the two tables, while this Guid
		/// itself may be null.
		/// </summary>
		[ForeignKeyJoin(typeof(mat_mat), "mat_mat.mmat_nummat = mat_fvn.mfvn_nummat", null, false, true)]
		public System.Guid? mfvn_mmat_guid { get => GetValue("mfvn_mmat_guid"); set => SetValue(value, "mfvn_mmat_guid"); }

		[MaxLength(2)]
		public string mfvn_soc { get => GetValue("mfvn_soc"); set => SetValue(value, "mfvn_soc"); }

		public System.DateTime? mfvn_datemin { get => GetValue("mfvn_datemin"); set => SetValue(value, "mfvn_datemin"); }

		public System.DateTime? mfvn_datectr { get => GetValue("mfvn_datectr"); set => SetValue(value, "mfvn_datectr"); }

		[MaxLength(6)]
		public string mfvn_nogar { get => GetValue("mfvn_nogar"); set => SetValue(value, "mfvn_nogar"); }

		public System.DateTime? mfvn_dategar { get => GetValue("mfvn_dategar"); set => SetValue(value, "mfvn_dategar"); }

		public System.DateTime? mfvn_datexgar { get => GetValue("mfvn_datexgar"); set => SetValue(value, "mfvn_datexgar"); }

		[MaxLength(20)]
		public string mfvn_nocer { get => GetValue("mfvn_nocer"); set => SetValue(value, "mfvn_nocer"); }

		public System.DateTime? mfvn_datexcer { get => GetValue("mfvn_datexcer"); set => SetValue(value, "mfvn_datexcer"); }

		[MaxLength(20)]
		public string mfvn_noaccm { get => GetValue("mfvn_noaccm"); set => SetValue(value, "mfvn_noaccm"); }

		public System.DateTime? mfvn_dateaccm { get => GetValue("mfvn_dateaccm"); set => SetValue(value, "mfvn_dateaccm"); }

		[MaxLength(12)]
		public string mfvn_cdcamp { get => GetValue("mfvn_cdcamp"); set => SetValue(value, "mfvn_cdcamp"); }

		[MaxLength(3)]
		public string mfvn_codegar { get => GetValue("mfvn_codegar"); set => SetValue(value, "mfvn_codegar"); }

		[MaxLength(15)]
		public string mfvn_nocarte { get => GetValue("mfvn_nocarte"); set => SetValue(value, "mfvn_nocarte"); }

		[MaxLength(1)]
		public string mfvn_typecarte { get => GetValue("mfvn_typecarte"); set => SetValue(value, "mfvn_typecarte"); }

		public System.DateTime? mfvn_dateexp { get => GetValue("mfvn_dateexp"); set => SetValue(value, "mfvn_dateexp"); }

		[MaxLength(30)]
		public string mfvn_modele { get => GetValue("mfvn_modele"); set => SetValue(value, "mfvn_modele"); }
	}
}
