/*
 * Arranges a master pane and a detail stack in a five-column layout by setting column and span
 * values on the bound view model and toggling pane visibility. Size allocation, binding-context
 * changes and RefreshDetail all re-run the same decision. With no visible detail child, the master
 * spans all five columns. In portrait only one pane is shown at full width; in landscape both are
 * shown side by side.
 */
using zenteNix.ViewModels;
using System.Linq;
using Xamarin.Forms;

namespace zenteNix.Views
{

    public partial class TabletPage : ContentPage
    {
        public TabletPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            SetOrientation(width, height);
        }

        /// <summary>
        /// Lets callers re-run the layout at the current size after they change which detail child
        /// is visible.
        /// </summary>
        public void RefreshDetail()
        {
            SetOrientation(Width, Height);
        }

        void SetOrientation(double width, double height)
        {
            // The first visible child decides the layout; later visible children are not checked.
            var visible = StackLayoutDetail.Children.FirstOrDefault(v => v.IsVisible);

            if (visible is null)
            {
                //Sólo si el detail no está visible mostramos el maestro a full
                StackLayoutDetail.IsVisible = false;
                ViewModel.ColDetail = 0;
                ViewModel.ColSpanMaster = 5;
                _ContentMaster.IsVisible = true;
                return;
            }

            // Before the first layout pass the sizes are not positive, so the panes are left as
            // they are until real sizes arrive.
            if (width > 0 && height > 0)
            {
                if (height > width)
                {
                    var firstChild = StackLayoutDetail.Children.FirstOrDefault();
                    // When the first child is the visible one, the master is shown at full width
                    // instead of the detail.
                    if (firstChild is null || visible is null || visible == firstChild)
                    {
                        StackLayoutDetail.IsVisible = false;
                        ViewModel.ColDetail = 0;
                        ViewModel.ColSpanMaster = 5;
                        _ContentMaster.IsVisible = true;
                    }
                    else
                    {
                        _ContentMaster.IsVisible = false;
                        ViewModel.ColDetail = 0;
                        ViewModel.ColSpanDetail = 5;
                        StackLayoutDetail.IsVisible = true;
                    }
                }
                else
                {
                    // Master takes columns 0–1 (span 2) and detail starts at column 2 with span 3,
                    // filling all five columns.
                    ViewModel.ColDetail = 2;
                    ViewModel.ColSpanMaster = 2;
                    ViewModel.ColSpanDetail = 3;
                    _ContentMaster.IsVisible = true;
                    StackLayoutDetail.IsVisible = true;
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetOrientation(Width, Height);
        }
        public BaseView ContentMaster
        {
            get => (BaseView)_ContentMaster.Content;
            set => _ContentMaster.Content = value;
        }

        public StackLayout StackLayoutDetail => _StackLayoutDetail;

        public BaseViewModel ViewModel => BindingContext as BaseViewModel;
    }
}
