/*
 * Groups CheckViewModel items under a shared DateTime key. It adds a date and a localized count
 * label that stay in step with the group's contents.
 */
using System;
using zenteNix.Models;
using System.Collections.Specialized;
using System.ComponentModel;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// CheckGroupViewModel
    /// </summary>
    public class CheckGroupViewModel : BaseGroupViewModel<DateTime, CheckViewModel>
    {

        /// <summary>
        /// DateCheck
        /// </summary>
        public DateTime DateCheck
        {
            get { return Key; }
        }
        /// <summary>
        /// NbChecks
        /// </summary>
        public String NbChecks
        {
            get
            {
                // More than one item takes the plural text, and zero or one takes the singular, so
                // an empty group shows "0" with the singular word.
                if (Count > 1)
                    return Count + " " + solbeRel.Translator.Instance["CHECKS"];
                return Count + " " + solbeRel.Translator.Instance["CHECK"];
            }
        }

        /// <summary>
        /// OnCollectionChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            // Raised after the base handler so that bindings on the derived date and count label
            // re-read them whenever the items change.
            OnPropertyChanged(new PropertyChangedEventArgs("DateCheck"));
            OnPropertyChanged(new PropertyChangedEventArgs("NbChecks"));
        }


    }
}
