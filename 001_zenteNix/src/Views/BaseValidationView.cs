using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.ViewModels;

namespace zenteNix.Views
{
    /// <summary>
    /// Base of the editing screens: Save and Cancel in the toolbar, and on leaving with unsaved
    /// changes the question save / ignore / cancel. Changes count only for the property names in
    /// IncludePropertiesChanged.
    /// </summary>
    public abstract class BaseValidationView : BaseView, IGenerateToolbarItems
    {
        public event Action<BaseValidationView> Saved;
        public event Action<BaseValidationView> Deleted;

        /// <summary>
        /// Whether a save started from the view (toolbar, Save) also leaves it.
        /// </summary>
        public bool PopOnSave { get; set; }

        public List<string> IncludePropertiesChanged { get; } = new List<string>();

        private BaseViewModel ValidationViewModel => BindingContext as BaseViewModel;

        private bool HasChanges => ValidationViewModel != null && ValidationViewModel.PropertiesChanged.Any(IncludePropertiesChanged.Contains);

        private Page DialogPage => ParentPage ?? MainController.Instance.ViewController.CurrentPage;

        #region Validation

        /// <summary>
        /// Asked before the view is left: None without changes; otherwise the user saves (Save,
        /// or Cancel when the save fails), ignores the changes (Ignore) or stays (Cancel).
        /// </summary>
        public async Task<eValidationResult> Validation()
        {
            if (!HasChanges)
            {
                return eValidationResult.None;
            }
            string save = Translate["IS_save"];
            string ignore = Translate["IS_ignore"];
            string choice = await DialogPage.DisplayActionSheet(Translate["IS_savechanges"], Translate["IS_cancel"], null, save, ignore);
            if (choice == save)
            {
                return await Save(true, false) == eValidationResult.Cancel ? eValidationResult.Cancel : eValidationResult.Save;
            }
            if (choice == ignore)
            {
                Ignore();
                return eValidationResult.Ignore;
            }
            return eValidationResult.Cancel;
        }

        /// <summary>
        /// OK once saved, Cancel when OnSaving refuses or the save fails (the reason is shown).
        /// </summary>
        public Task<eValidationResult> Save(bool withValidation)
        {
            return Save(withValidation, PopOnSave);
        }

        private async Task<eValidationResult> Save(bool withValidation, bool pop)
        {
            try
            {
                if (await OnSaving(withValidation) == eValidationResult.Cancel)
                {
                    return eValidationResult.Cancel;
                }
                await OnSave();
                ValidationViewModel?.PropertiesChanged.Clear();
                await OnSaved();
            }
            catch (ValidationException ex)
            {
                await DialogPage.DisplayAlert(ex.Title, ex.Message, ex.Cancel);
                return eValidationResult.Cancel;
            }
            catch (Exception ex)
            {
                ex.ShowToast(true);
                return eValidationResult.Cancel;
            }
            if (pop)
            {
                await MainController.Instance.DeviceController.PopDetailView();
            }
            Saved?.Invoke(this);
            return eValidationResult.OK;
        }

        /// <summary>
        /// With validation, every visible required input must hold a value.
        /// </summary>
        public virtual Task<eValidationResult> OnSaving(bool withValidation = false)
        {
            if (withValidation)
            {
                var missing = Descendants().OfType<NorsarixInput>().FirstOrDefault(input => input.IsRequired && input.IsVisible && input.IsEmpty);
                if (missing != null)
                {
                    throw new ValidationException(Translate["IS_warning"], missing.DisplayTitle + " " + Translate["IS_mustbenotnull"], "OK", null);
                }
            }
            return Task.FromResult(eValidationResult.OK);
        }

        public virtual Task OnSave()
        {
            ValidationViewModel?.InsertOrUpdate();
            return Task.CompletedTask;
        }

        public virtual Task OnSaved()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Drops the unsaved changes of the view model (and of the rows of a list view model).
        /// </summary>
        private void Ignore()
        {
            var viewModel = ValidationViewModel;
            if (viewModel != null)
            {
                foreach (var item in (viewModel as IEnumerable)?.OfType<BaseViewModel>().Where(item => item.HasChanged).ToList() ?? new List<BaseViewModel>())
                {
                    item.RejectChanges();
                    item.PropertiesChanged.Clear();
                }
                viewModel.RejectChanges();
                viewModel.PropertiesChanged.Clear();
            }
            OnIgnored();
        }

        public virtual void OnIgnored() { }

        public virtual void OnDeleting() { }

        private async Task Delete()
        {
            if (await DialogPage.DisplayAlert(Translate["IS_warning"], Translate["IS_confirm"], Translate["IS_yes"], Translate["IS_no"]))
            {
                OnDeleting();
                ValidationViewModel.Delete();
                ValidationViewModel.PropertiesChanged.Clear();
                await MainController.Instance.DeviceController.PopDetailView();
                Deleted?.Invoke(this);
            }
        }

        #endregion

        /// <summary>
        /// Save and Cancel (drop the changes and leave); Delete when the view model can be
        /// deleted and someone handles Deleted.
        /// </summary>
        public virtual List<ToolbarItem> GenerateToolbarItems()
        {
            var items = new List<ToolbarItem>
            {
                new ToolbarItem { Text = Translate["IS_save"], IconImageSource = "Ok_White.png", Priority = 1, Command = new Command(async () => await Save(true)) },
                new ToolbarItem
                {
                    Text = Translate["IS_cancel"], IconImageSource = "Cancel_White.png", Priority = 2,
                    Command = new Command(async () => { Ignore(); await MainController.Instance.DeviceController.PopDetailView(); })
                }
            };
            if (Deleted != null && ValidationViewModel != null && ValidationViewModel.IsDeletable)
            {
                items.Add(new ToolbarItem { Text = Translate["IS_delete"], IconImageSource = "Delete_White.png", Priority = 3, Command = new Command(async () => await Delete()) });
            }
            return items;
        }
    }
}
