/*
 * Declares a data-free marker attribute for classes and a model storing one integer under an
 * auto-incremented SQLite primary key.
 */
using System;

namespace zenteNix.Models
{
	/// <summary>
	/// Carries no data, so only its presence on a class matters.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class DisableLogAttribute: Attribute
	{
    }

    public class DMSVersion : BaseModel
    {
        [SQLite.Net.Attributes.PrimaryKey, SQLite.Net.Attributes.AutoIncrement]
        public int? rowid { get; set; }
        public int Number { get; set; }
    }
}
