/*
 * Exposes one kcd_bon record's out and return dates and hours to the view layer. Each date and
 * hour property keeps its value under its own property name through GetInputValue and
 * SetInputValue. The InputAttribute on each one ties that name to a kcd_bon column. The short,
 * long and combined strings are read-only and are recomputed from those values on every read.
 */
using System;
using zenteNix.Components;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// BonViewModel
    /// </summary>
    [GuidColumn("BonViewModel_Guid", null)]
    public class BonViewModel : BaseViewModel<kcd_bon>
    {
        /// <summary>
        /// The primary-key marker applies to the Guid property below, so SQLite.Net treats this id
        /// as the row key.
        /// </summary>
        [SQLite.Net.Attributes.PrimaryKey]
        /// <summary>
        /// BonViewModel_Guid
        /// </summary>
        [InputAttribute(DataBaseTable="kcd_bon", DataBaseColumn="kbon_guid")]
        public Guid BonViewModel_Guid
        {
            get { return GetInputValue("BonViewModel_Guid"); }
            set { SetInputValue(value, "BonViewModel_Guid"); }
        }

        /// <summary>
        /// OutDate
        /// </summary>
        [InputAttribute(DataBaseTable="kcd_bon", DataBaseColumn="kbon_datesor")]
        public DateTime OutDate
        {
            get { return GetInputValue("OutDate"); }
            set { SetInputValue(value, "OutDate"); }
        }
        /// <summary>
        /// OutShortDate
        /// </summary>
        public string OutShortDate
        {
            // Uses the current culture's short date pattern, so the text differs between locales.
            get { return OutDate.ToShortDateString(); }
        }
        /// <summary>
        /// OutLongDate
        /// </summary>
        public string OutLongDate
        {
            get { return OutDate.ToLongDateString(); }
        }

        /// <summary>
        /// OutHour
        /// </summary>
        [InputAttribute(DataBaseTable="kcd_bon", DataBaseColumn="kbon_heuresor")]
        public string OutHour
        {
            // Any dot in the stored hour text becomes a colon, so "14.30" reads "14:30". A null
            // stored value yields null instead of throwing. There is no setter, so the hour can be
            // loaded but not edited through this property.
            get { return ((string)GetInputValue("OutHour"))?.Replace(".", ":"); }
        }
        /// <summary>
        /// OutDateTime
        /// </summary>
        public string OutDateTime
        {
            // Concatenation treats a null hour as empty, which leaves the date followed by a
            // trailing space.
            get { return OutShortDate + " " + OutHour ; }
        }

        /// <summary>
        /// ReturnDate
        /// </summary>
        [InputAttribute(DataBaseTable="kcd_bon", DataBaseColumn="kbon_dateret")]
        public DateTime ReturnDate
        {
            get { return GetInputValue("ReturnDate"); }
            set { SetInputValue(value, "ReturnDate"); }
        }
        /// <summary>
        /// ReturnShortDate
        /// </summary>
        public string ReturnShortDate
        {
            get { return ReturnDate.ToShortDateString(); }
        }
        /// <summary>
        /// ReturnLongDate
        /// </summary>
        public string ReturnLongDate
        {
            get { return ReturnDate.ToLongDateString(); }
        }

        /// <summary>
        /// ReturnHour
        /// </summary>
        [InputAttribute(DataBaseTable="kcd_bon", DataBaseColumn="kbon_heureret")]
        public string ReturnHour
        {
            // Same conversion as OutHour: dots become colons, and null passes through unchanged.
            get { return ((string)GetInputValue("ReturnHour"))?.Replace(".", ":"); }
        }

        /// <summary>
        /// ReturnDateTime
        /// </summary>
        public string ReturnDateTime
        {
            get { return ReturnShortDate + " " + ReturnHour; }
        }
    }
}
