using System;
using System.Windows.Input;
using Xamarin.Forms;
using zenteNix.Helpers;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// The privacy-policy screen: the consent to collect usage information and the policy link.
    /// </summary>
    public class PrivacyPolicyViewModel : BaseViewModel
    {
        public bool CanCollectAndUseInfo
        {
            get { return Settings.CanExecuteInsights; }
            set
            {
                Settings.CanExecuteInsights = value;
                RaisePropertyChanged(nameof(CanCollectAndUseInfo), true);
            }
        }

        /// <summary>
        /// Opens the URL given as parameter in the browser.
        /// </summary>
        public ICommand ClickCommand => new Command<string>(url => Device.OpenUri(new Uri(url)));
    }
}
