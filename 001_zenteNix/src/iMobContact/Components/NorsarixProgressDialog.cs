/*
 * Wraps one popup page reused for every showing, so the message, progress and cancel state carry
 * over from one Show to the next. Every change is moved onto the UI thread. _IsShown is touched
 * only there; it keeps Show from pushing the popup twice and Hide from popping a popup it never
 * pushed.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using solbeRel;
using Xamarin.Forms;
using zenteNix.Components;
using zenteNix.Helpers;

namespace iMobContact.Components
{
    /// <summary>
    /// Progress popup (NorsarixProgressDialogPage): message, percentage and an optional cancel
    /// button. Safe to call from any thread; Show and Hide do nothing when already done.
    /// </summary>
    public class NorsarixProgressDialog
    {
        #region Fields

        private readonly NorsarixProgressDialogPage _Page;
        /// <summary>
        /// Set through SetCancelAction and read at click time, so a later change takes effect
        /// without re-wiring the button.
        /// </summary>
        private Func<Task> _CancelAction;
        /// <summary>
        /// Read and written only inside UI-thread callbacks, so the check and the update cannot
        /// interleave.
        /// </summary>
        private bool _IsShown;

        #endregion

        #region Constructor

        public NorsarixProgressDialog()
        {
            _Page = new NorsarixProgressDialogPage();
            _Page.BtCancel.Text = Translator.Instance["IS_cancel"];
            // Hidden until a cancel action is given.
            _Page.BtCancel.IsVisible = false;
            _Page.BtCancel.Clicked += async (sender, e) =>
            {
                // A click with no action set is ignored.
                if (_CancelAction != null)
                {
                    await _CancelAction();
                }
            };
        }

        #endregion

        #region Methods

        public void SetMessage(string message)
        {
            ToolsUI.RunOnUiThread(() => _Page.LabelMessage.Text = message);
        }

        public void SetProgression(int percent)
        {
            ToolsUI.RunOnUiThread(() =>
            {
                // ProgressBar takes 0 to 1, so 45 becomes 0.45 and the label reads 45 %. Values
                // outside 0 to 100 pass through as given.
                _Page.ProgressBar.Progress = percent / 100.0;
                _Page.LabelProgression.Text = percent + " %";
            });
        }

        /// <summary>
        /// A null action hides the cancel button.
        /// </summary>
        public Task SetCancelAction(Func<Task> cancelAction)
        {
            return ToolsUI.RunOnUiThreadAsync(() =>
            {
                _CancelAction = cancelAction;
                _Page.BtCancel.IsVisible = cancelAction != null;
            });
        }

        public Task Show()
        {
            return ToolsUI.RunOnUiThreadAsync(async () =>
            {
                if (!_IsShown)
                {
                    // Set before the push is awaited, so a second Show queued in the meantime sees
                    // it and returns.
                    _IsShown = true;
                    await Application.Current.MainPage.Navigation.PushPopupAsync(_Page, true);
                }
            });
        }

        public Task Hide()
        {
            return ToolsUI.RunOnUiThreadAsync(async () =>
            {
                if (_IsShown)
                {
                    _IsShown = false;
                    // PopPopupAsync removes the topmost popup of the main page's navigation.
                    await Application.Current.MainPage.Navigation.PopPopupAsync();
                }
            });
        }

        #endregion
    }
}
