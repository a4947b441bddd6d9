/*
 * Wraps one agr_succ row so a branch's number, name and postal address can be bound and edited.
 * Every property stores and fetches its value under a key equal to its own name, through
 * GetInputValue and SetInputValue. Its InputAttribute names the agr_succ column it maps to. Unlike
 * the other view models alongside it, these attributes give no table.
 */
using System;
using zenteNix.Components;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// BranchViewModel
    /// </summary>
    public class BranchViewModel : BaseViewModel<agr_succ>
    {
        /// <summary>
        /// BranchViewModelGuid
        /// </summary>
        [InputAttribute(DataBaseColumn="asuc_guid")]
        public Guid BranchViewModelGuid
        {
            // The getter and setter share the same key string, so both must change together if the
            // key is renamed.
            get { return GetInputValue("BranchViewModelGuid"); }
            set { SetInputValue(value, "BranchViewModelGuid"); }
        }

        /// <summary>
        /// ID
        /// </summary>
        [InputAttribute(DataBaseColumn="asuc_num")]
        public string ID
        {
            // ID is typed as a string rather than a number, so the branch number keeps whatever
            // text the column holds, including any leading zeros.
            get { return GetInputValue("ID"); }
            set { SetInputValue(value, "ID"); }
        }

        /// <summary>
        /// Name
        /// </summary>
        [InputAttribute(DataBaseColumn="asuc_lib")]
        public string Name
        {
            get { return GetInputValue("Name");}
            set { SetInputValue(value, "Name"); }
        }

        /// <summary>
        /// Address1
        /// </summary>
        [InputAttribute(DataBaseColumn="asuc_adr1")]
        public string Address1
        {
            get { return GetInputValue("Address1"); }
            set { SetInputValue(value, "Address1"); }
        }

        /// <summary>
        /// Address2
        /// </summary>
        [InputAttribute(DataBaseColumn="asuc_adr2")]
        public string Address2
        {
            get { return GetInputValue("Address2"); }
            set { SetInputValue(value, "Address2"); }
        }

        /// <summary>
        /// City
        /// </summary>
        [InputAttribute(DataBaseColumn="asuc_ville")]
        public string City
        {
            get { return GetInputValue("City"); }
            set { SetInputValue(value, "City"); }
        }

        /// <summary>
        /// ZipCode
        /// </summary>
        [InputAttribute(DataBaseColumn="asuc_ptt")]
        public string ZipCode
        {
            get { return GetInputValue("ZipCode"); }
            set { SetInputValue(value, "ZipCode"); }
        }

        /// <summary>
        /// ZipCity
        /// </summary>
        [InputAttribute(DataBaseColumn="asuc_bureauptt")]
        public string ZipCity
        {
            // ZipCity is read from its own column and is not derived from ZipCode.
            get { return GetInputValue("ZipCity"); }
            set { SetInputValue(value, "ZipCity"); }
        }
    }
}
