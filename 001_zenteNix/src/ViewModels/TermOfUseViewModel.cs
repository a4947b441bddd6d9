/*
 * Supplies the setup screen's title and two display strings: the program version with a translated
 * prefix, and the DMS version number.
 */
using zenteNix.Models;
using zenteNix.Controllers;
using zenteNix.Views;
using Xamarin.Forms;
using zenteNix.Components;

namespace zenteNix.ViewModels
{
    class TermOfUseViewModel : BaseViewModel
    {
        #region Properties
        public string VersionNumber { get => $"{Translate["IS_version"]} {VersionInfo.ProgramVersion}"; }
        /// <summary>
        /// Recomputed on every read, with the translated text used as the format template for the
        /// number.
        /// </summary>
        public string DMSVersionNumber { get => string.Format(solbeRel.Translator.Instance["IS_synchro_crm_version"], MainController.Instance.DMSVersion.Number); }
        #endregion

        #region Constructors
        public TermOfUseViewModel()
        {
            base.Title = Translate["IS_setup"];
        }
        #endregion
    }
}
