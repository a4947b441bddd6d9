/*
 * Declares a model group whose properties each read and write one value on its mat_chk sub-model
 * through the base class's get and set helpers, keyed by a string equal to the property's own
 * name. It also declares an attribute that carries an SQL string.
 */
using zenteNix.Models;
using System;

namespace zenteNix.ModelGroups
{
	/// <summary>
	/// Both arguments are plain strings, so renaming the property or type below won't update them.
	/// </summary>
	[GuidColumnAttribute("mchk_guid", "mat_chk")]
	class Check : BaseModelGroup<mat_chk, sav_sal>
	{
		public Guid mchk_guid
		{
			get
			{
				return GetSubModelValue<mat_chk>("mchk_guid");
			}
			set
			{
				SetSubModelValue<mat_chk>(value, "mchk_guid");
			}
		}

		public int mchk_id
		{
			get
			{
				return GetSubModelValue<mat_chk>("mchk_id");
			}
			set
			{
				SetSubModelValue<mat_chk>(value, "mchk_id");
			}
		}

		public int mchk_nummat
		{
			get
			{
				return GetSubModelValue<mat_chk>("mchk_nummat");
			}
			set
			{
				SetSubModelValue<mat_chk>(value, "mchk_nummat");
			}
		}

		public string mchk_type
		{
			get
			{
				return GetSubModelValue<mat_chk>("mchk_type");
			}
			set
			{
				SetSubModelValue<mat_chk>(value, "mchk_type");
			}
		}

		public int mchk_active
		{
			get
			{
				return GetSubModelValue<mat_chk>("mchk_active");
			}
			set
			{
				SetSubModelValue<mat_chk>(value, "mchk_active");
			}
		}

		public string mchk_soc
		{
			get
			{
				return GetSubModelValue<mat_chk>("mchk_soc");
			}
			set
			{
				SetSubModelValue<mat_chk>(value, "mchk_soc");
			}
		}
	}

	/// <summary>
	/// The SQL text is fixed when the attribute is constructed, because its setter is private.
	/// </summary>
	public class SpecificFieldSQLAttribute : Attribute
	{
		public string SQL { get; private set; }

		public SpecificFieldSQLAttribute(string sql)
		{
			SQL = sql;
		}
	}
}
