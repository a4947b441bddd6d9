/*
 * Shows a modal popup with a title, a question and No/Yes buttons, and reports the tap through a
 * TaskCompletionSource the caller supplies and awaits.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using solbeRel;
using Xamarin.Forms;
using zenteNix.Components;

namespace zenteNix.Views
{
    /// <summary>
    /// Popup asking whether error information may be collected; the answer completes result once
    /// the popup is closed.
    /// </summary>
    public class AskPrivacyPolicyConsent : PopupPage
    {
        /// <summary>
        /// Owned by the caller, which awaits its Task; this page only completes it.
        /// </summary>
        private readonly TaskCompletionSource<bool> _Result;

        /// <summary>
        /// width sets the frame's WidthRequest; the frame is centred in the popup.
        /// </summary>
        public AskPrivacyPolicyConsent(TaskCompletionSource<bool> result, double width)
        {
            _Result = result;
            Translator translate = Translator.Instance;
            var buttonYes = new Button { Text = translate["IS_yes"], HorizontalOptions = LayoutOptions.FillAndExpand };
            var buttonNo = new Button { Text = translate["IS_no"], HorizontalOptions = LayoutOptions.FillAndExpand };
            buttonYes.Clicked += async (sender, e) => await Answer(true);
            buttonNo.Clicked += async (sender, e) => await Answer(false);
            Content = new Frame
            {
                WidthRequest = width,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White,
                Content = new StackLayout
                {
                    Children =
                    {
                        new NorsarixLabel { Text = translate["IS_info_collection_and_use"], FontAttributes = FontAttributes.Bold, TextColor = Color.Black },
                        new NorsarixLabel { Text = translate["IS_authorize_collect_information"], TextColor = Color.Black, LineBreakMode = LineBreakMode.WordWrap },
                        new StackLayout { Orientation = StackOrientation.Horizontal, Children = { buttonNo, buttonYes } }
                    }
                }
            };
        }

        private async Task Answer(bool consent)
        {
            // The popup is closed before the result is set, so code awaiting the result runs once
            // the popup is gone.
            await Navigation.PopPopupAsync();
            // TrySetResult ignores a second answer, e.g. a quick second tap, instead of throwing.
            _Result.TrySetResult(consent);
        }

        /// <summary>
        /// The back button does not close the popup: it waits for an answer.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so only a button closes the popup.
            return true;
        }
    }
}
