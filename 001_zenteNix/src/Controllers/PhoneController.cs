/*
 * Implements phone navigation as one stack: each view is wrapped in its own ContentPage and pushed
 * onto the shared NavigationPage. The master view is the root page's content. Pages read their
 * title from the bound view model. Size changes update that view model's portrait flag. The
 * toolbar is rebuilt from the content view. Shared state lives on
 * MainController.Instance.ViewController, whose CurrentPage, MasterView and NavigationPage these
 * methods read and set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using zenteNix.Views;
using zenteNix.ViewModels;
using Xamarin.Forms.Xaml;
using solbeRel.DependencyServices;

namespace zenteNix.Controllers
{
    /// <summary>
    /// Holds no state of its own, and every lookup goes through MainController.Instance.
    /// </summary>
    public class PhoneController : IDeviceController
    {

        public void SetMasterView(ContentPage contentPageMaster, BaseView contentViewMaster)
        {
            // A view that already has a parent was wired up earlier. The binding, the size handler
            // and the toolbar are added only the first time, so the handler is not subscribed
            // twice.
            if (contentViewMaster.Parent == null)
            {
                contentPageMaster.SetBinding(Page.TitleProperty, "Title"); 
                contentPageMaster.Content = contentViewMaster;
                contentPageMaster.SizeChanged += ContentPage_SizeChanged;
                GenerateToolbarItems(contentPageMaster);
            }
            contentViewMaster.IsVisible = true;
            MainController.Instance.ViewController.MasterView = contentViewMaster;
        }

        private void ContentPage_SizeChanged(object sender, EventArgs e)
        {
            // A page of 400 by 700 sets portrait to true. A square page counts as landscape.
            var contentView = (BaseView)((ContentPage)sender).Content;
            ((BaseViewModel)contentView.BindingContext).IsOrientationPortrait = contentView.Height > contentView.Width;
        }

        public Task PushDetail(BaseView view, bool isRoot)
        {
            ContentPage page;
            // A view that already has a page reuses it. Its parent is assumed to be a ContentPage.
            if (view.Parent == null)
            {
                page = new ContentPage();
                page.SetBinding(Page.TitleProperty, "Title");
                page.Content = view;
                page.SizeChanged += ContentPage_SizeChanged;
            }
            else
            {
                page = (ContentPage)view.Parent;
            }
            // The page shares the view's binding context, so its "Title" binding reads from the
            // view model.
            page.BindingContext = view.BindingContext;

            
            MainController.Instance.ViewController.CurrentPage = page;
            view.IsVisible = true;
            // A root page is only made current and not pushed. The returned task just completes.
            if (isRoot)//If it's the very first page, do nothing 
                return Task.Run(() => { });
            else
                return MainController.Instance.ViewController.NavigationPage.PushAsync(page);
        }

        public void GenerateToolbarItems(ContentPage page)
        {
            if (page.Content is IGenerateToolbarItems iGenerateToolbarItems)
            {
                // Null entries are dropped. The toolbar is cleared even when no items remain, so
                // old items never survive a rebuild.
                var toolbarItems = iGenerateToolbarItems.GenerateToolbarItems().Where((ToolbarItem newItem) => newItem != null).ToList();
                page.ToolbarItems.Clear();
                if (toolbarItems.Count > 0)
                {
                    foreach (var toolbarItem in toolbarItems)
                    {
                        page.ToolbarItems.Add(toolbarItem);
                    }
                }
            }
            // The platform options menu is refreshed even when the content generates no items.
            PlatformServices.Get<IDS_Tools>().InvalidateOptionsMenu();
        }

        public async Task<eValidationResult> PopDetailView()
        {
            // The root page is never popped.
            if (MainController.Instance.ViewController.NavigationPage.Navigation.NavigationStack.Count > 1)
            {
                await MainController.Instance.ViewController.NavigationPage.PopAsync();
            }
            // This implementation never returns Cancel.
            return eValidationResult.None;
        }

        /// <summary>
        /// The root page's content, or null when there is no navigation page or the root is not a
        /// ContentPage with a BaseView.
        /// </summary>
        public BaseView DefaultContentView => (MainController.Instance.ViewController.NavigationPage?.Navigation.NavigationStack.FirstOrDefault() as ContentPage)?.Content as BaseView;
        /// <summary>
        /// The content of the top page, or null when the navigation page or its current page is
        /// missing.
        /// </summary>
        public BaseView CurrentContentView => MainController.Instance.ViewController.NavigationPage != null && ((MainController.Instance.ViewController.NavigationPage?.CurrentPage) != null) ? ((MainController.Instance.ViewController.NavigationPage).CurrentPage as ContentPage)?.Content as BaseView : null;
        /// <summary>
        /// The page just below the current one on the navigation stack, or null when only the root
        /// exists.
        /// </summary>
        public BaseView PreviousContentView => ((ContentPage)((MainController.Instance.ViewController.NavigationPage).Navigation.NavigationStack).Reverse().Skip(1).FirstOrDefault())?.Content as BaseView;
        public async Task InitPageWithDetail(ContentPage p)
        {
            MainController.Instance.ViewController.CurrentPage = p;
            // Pops back to the root before showing p's content as the master view.
            if (MainController.Instance.ViewController.NavigationPage != null && MainController.Instance.ViewController.NavigationPage.Navigation.NavigationStack.Count > 1)//if there is more than 1 page on the navigation stack, we need to go back to top
            {
                await MainController.Instance.ViewController.NavigationPage.PopToRootAsync();
            }
            MainController.Instance.ViewController.MasterView = (BaseView)p.Content;
            await ((BaseView)p.Content).Show(true, true, null);
        }

        /// <summary>
        /// A snapshot of the stack's contents, with the root first.
        /// </summary>
        public IEnumerable<BaseView> ContentViews => (MainController.Instance.ViewController.NavigationPage).Navigation.NavigationStack.Cast<ContentPage>().Select(page => (BaseView)page.Content).ToList();
        public ContentPage CreateMasterPage()
        {
          return new ContentPage();
        }

        /// <summary>
        /// Has the same effect as InitPageWithDetail on a phone.
        /// </summary>
        public Task InitPage(ContentPage p)
        {
            return InitPageWithDetail(p);
        }

        public async Task<bool> PopToRootValidation()
        {
            var validationResult = eValidationResult.None;
            // Pops until the current view is the default view, or a pop returns Cancel.
            while (validationResult != eValidationResult.Cancel && MainController.Instance.DeviceController.CurrentContentView != MainController.Instance.DeviceController.DefaultContentView)
            { 
                var popTask= MainController.Instance.DeviceController.PopDetailView();
                if (popTask != null)
                {
                    validationResult = await popTask;
                }
                else
                {
                    await popTask;
                }
            }
            // True only when the root view was reached, so a cancelled pop gives false.
            return MainController.Instance.DeviceController.CurrentContentView == MainController.Instance.DeviceController.DefaultContentView;
        }
    }
}
