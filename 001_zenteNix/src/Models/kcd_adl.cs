/*
 * Row model keyed by the Guid kadl_guid, holding names, a phone number, address parts,
 * coordinates, a numeric field and several short codes. Every property reads and writes through
 * GetValue and SetValue, with a key string equal to its own property name, so renaming a property
 * also means changing both strings.
 */
using System;
using SQLite.Net.Attributes;

namespace zenteNix.Models
{
    /// <summary>
    /// Names kadl_guid as the guid column, the same property that is the primary key below.
    /// </summary>
    [GuidColumn("kadl_guid")]
	public class kcd_adl: BaseModel
    {
        /// <summary>
        /// Unlike file.f_guid, this key lives in the same value store as the other columns, not in
        /// a backing field.
        /// </summary>
        [PrimaryKey]
        public Guid kadl_guid
        {
           get { return GetValue("kadl_guid"); }
            set { SetValue(value, "kadl_guid"); }
        }
        public string kadl_nom
        {
            get { return GetValue("kadl_nom"); }
            set { SetValue(value, "kadl_nom"); }
        }
        public string kadl_tel
        {
            get { return GetValue("kadl_tel"); }
            set { SetValue(value, "kadl_tel"); }
        }
        public string kadl_adr1
        {
            get { return GetValue("kadl_adr1"); }
            set { SetValue(value, "kadl_adr1"); }
        }
        public string kadl_adr2
        {
            get { return GetValue("kadl_adr2"); }
            set { SetValue(value, "kadl_adr2"); }
        }
        public string kadl_nomcom
        {
            get { return GetValue("kadl_nomcom"); }
            set { SetValue(value, "kadl_nomcom"); }
        }
        public string kadl_ptt
        {
            get { return GetValue("kadl_ptt"); }
            set { SetValue(value, "kadl_ptt"); }
        }
        public string kadl_bureauptt
        {
            get { return GetValue("kadl_bureauptt"); }
            set { SetValue(value, "kadl_bureauptt"); }
        }
        public string kadl_pays
        {
            get { return GetValue("kadl_pays"); }
            set { SetValue(value, "kadl_pays"); }
        }
        public double kadl_latitude
        {
            get { return GetValue("kadl_latitude"); }
            set { SetValue(value, "kadl_latitude"); }
        }
        public double kadl_longitude
        {
            get { return GetValue("kadl_longitude"); }
            set { SetValue(value, "kadl_longitude"); }
        }
        public int kadl_numct
        {
            get { return GetValue("kadl_numct"); }
            set { SetValue(value, "kadl_numct"); }
        }
        public string kadl_soc
        {
            get { return GetValue("kadl_soc"); }
            set { SetValue(value, "kadl_soc"); }
        }
        public string kadl_succ
        {
            get { return GetValue("kadl_succ"); }
            set { SetValue(value, "kadl_succ"); }
        }
        /// <summary>
        /// Declared non-null, with "l" given as the column default.
        /// </summary>
        [NotNull, Default("l")]
        public string kadl_code
        {
            get { return GetValue("kadl_code"); }
            set { SetValue(value, "kadl_code"); }
        }

    }
}
