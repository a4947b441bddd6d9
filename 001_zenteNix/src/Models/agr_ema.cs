using System;

namespace zenteNix.Models
{
    /// <summary>
    /// Stored e-mail address record, keyed by the aema_guid column.
    /// </summary>
    [GuidColumn(nameof(agr_ema.aema_guid))]
    internal class agr_ema : BaseModel
    {
        /// <summary>
        /// Internal Identifier.
        /// </summary>
        [SQLite.Net.Attributes.PrimaryKey, SQLite.Net.Attributes.NotNull]
        public Guid aema_guid { get => GetValue(nameof(aema_guid)); set => SetValue(value); }

        public string aema_adrem { get => GetValue(nameof(aema_adrem)); set => SetValue(value); }
        /// <summary>
        /// Correspond à la liste à choix multiple AEMA_IDENT1N.
        /// </summary>
        public int aema_ident1n { get => GetValue(nameof(aema_ident1n)); set => SetValue(value); }
    }
}
