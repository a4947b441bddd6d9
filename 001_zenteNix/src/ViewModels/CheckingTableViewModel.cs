/*
 * Loads the entries of one checking table, optionally narrowed to a list of codes and sorted by
 * description, then serves lookups by code. The constructor sets filters and sort and reads the
 * data once. Only after that does it build a code index over the loaded items, which the string
 * indexer uses.
 */
using System;
using System.Collections.Generic;
using zenteNix.Models;
using System.Linq;
using zenteNix.Helpers;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace zenteNix.ViewModels
{
    using Helpers;

    /// <summary>
    /// Exception for CheckingTableNotFoundException.
    /// </summary>
    public class CheckingTableNotFoundException : NorsarixException
    {
        /// <summary>
        /// CheckingTableNotFoundException
        /// </summary>
        /// <param name="checkingTableID"></param>
        public CheckingTableNotFoundException(string checkingTableID):
            base("Checking table id = " + checkingTableID + " not found.")
        {
        }
    }

    /// <summary>
    /// CheckingTableViewModel
    /// </summary>
    public class CheckingTableViewModel : BaseListViewModel<CheckingValueViewModel>
    {

        private FastCollection<CheckingValueViewModel> _CheckingValues;

        /// <summary>
        /// CheckingTableViewModel
        /// </summary>
        /// <param name="tableID"></param>
        /// <param name="codes"></param>
        public CheckingTableViewModel(string tableID, List<string> codes = null): base()
        {
            NbItemToLoad = 0;

            TableID = tableID;

            QuickFilter.AddFields("Description");

            // On phones the title comes from the key "IS_CHK_" plus the upper-cased id, so "color"
            // uses "IS_CHK_COLOR". Other devices get no title. A null tableID fails here at
            // ToUpper.
            if (Device.Idiom == TargetIdiom.Phone)
                Title = solbeRel.Translator.Instance["IS_CHK_" + TableID.ToUpper()];
            else
                Title = null;


            SearchFilters.Default.CriteriumList["Name"].Value = TableID;
            // A null or empty code list adds no code filter, so the read is not narrowed by code.
            if ((codes != null) && (codes.Count > 0))
                SearchFilters.Default.CriteriumList["Code"].Value = codes;

            SortFields.Add(new SortFieldViewModel() { Field = "Description" });
            ReadNextData();

            // The index is built after ReadNextData so that it covers the items already read.
            _CheckingValues = new FastCollection<CheckingValueViewModel>(base.Items);
            _CheckingValues.AddIndex(p => p.Code);
        }

        private string TableID
        {
            get;
            set;
        }

        /// <summary>
        /// CheckingTableViewModel
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public CheckingValueViewModel this[string code]
        {
            get
            {
                // Returns null when no entry has that code, and the first match when several share
                // it.
                return _CheckingValues.FindValue<string>(p => p.Code, code).FirstOrDefault();
            }
        }

    }
}
