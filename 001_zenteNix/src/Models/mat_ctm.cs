/*
 * Defines a SQLite.Net table row whose columns are read and written through BaseModel's GetValue
 * and SetValue, each keyed by the column's own name as a string.
 */
using System;
using System.Linq.Expressions;
using SQLite.Net.Attributes;

namespace zenteNix.Models
{
	[GuidColumn("mctm_guid")]
	public class mat_ctm : BaseModel
	{
		[PrimaryKey, NotNull]
		public System.Guid mctm_guid { get => GetValue("mctm_guid"); set => SetValue(value, "mctm_guid"); }

		[Indexed]
		public int? mctm_nummat { get => GetValue("mctm_nummat"); set => SetValue(value, "mctm_nummat"); }

		/// <summary>
		/// Required, indexed and capped at 12 characters, whereas the indexed mctm_nummat may be
		/// null.
		/// </summary>
		[MaxLength(12), Indexed, NotNull]
		public string mctm_numctg { get => GetValue("mctm_numctg"); set => SetValue(value, "mctm_numctg"); }

		[MaxLength(25)]
		public string mctg_lib { get => GetValue("mctg_lib"); set => SetValue(value, "mctg_lib"); }

		[MaxLength(50)]
		public string mctm_valeur { get => GetValue("mctm_valeur"); set => SetValue(value, "mctm_valeur"); }
	}
}
