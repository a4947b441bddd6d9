using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using zenteNix.Controllers;

namespace zenteNix.Views
{
    /// <summary>
    /// Screen with a tab bar whose tabs swap a view into a grid; the toolbar is Back plus the
    /// items of the shown tab.
    /// </summary>
    public abstract class BaseTabbedView : BaseView, IGenerateToolbarItems
    {
        /// <summary>
        /// The view of the selected tab.
        /// </summary>
        public BaseView ViewDetail { get; set; }

        /// <summary>
        /// Shows a TView for the binding context in display (the view of the selected tab is
        /// reused) and completes once it is there and the toolbar shows its items.
        /// </summary>
        protected async Task<TView> ClickOnTabbedButton<TView>(StackLayout tabBar, Grid display, StackLayout clickedButton, object bindingContext) where TView : BaseView, new()
        {
            TView view = ViewDetail as TView;
            if (view == null)
            {
                view = MainController.Instance.ViewController.PrepareContentView<TView>(bindingContext);
            }
            else
            {
                view.BindingContext = bindingContext;
            }
            if (!display.Children.Contains(view))
            {
                var added = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                void OnChildAdded(object sender, ElementEventArgs e)
                {
                    if (e.Element == view)
                    {
                        display.ChildAdded -= OnChildAdded;
                        added.TrySetResult(true);
                    }
                }
                display.ChildAdded += OnChildAdded;
                System.ViewExtensions.ClickOnTabbedButton(tabBar, display, clickedButton, view);
                await added.Task;
            }
            ViewDetail = view;
            MainController.Instance.DeviceController.GenerateToolbarItems(ParentPage as ContentPage ?? MainController.Instance.ViewController.CurrentPage);
            return view;
        }

        public List<ToolbarItem> GenerateToolbarItems()
        {
            var items = new List<ToolbarItem> { MainController.Instance.ViewController.GenerateBackToolbarItem(ToolbarItemOrder.Primary) };
            if (ViewDetail is IGenerateToolbarItems detail)
            {
                items.AddRange(detail.GenerateToolbarItems());
            }
            return items;
        }

        public override void OnPopping()
        {
            base.OnPopping();
            ViewDetail?.RaisePopping();
        }

        public override void OnPopped()
        {
            base.OnPopped();
            ViewDetail?.RaisePopped();
        }
    }
}
