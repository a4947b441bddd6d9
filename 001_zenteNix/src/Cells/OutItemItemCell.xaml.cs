/*
 * Chooses this list cell's view from the runtime type of its binding context, so one cell class
 * can show equipment, part and comment rows, and hides view models flagged as fake.
 */
using System;

using Xamarin.Forms;

namespace zenteNix.Cells
{
    public partial class OutItemItemCell : ViewCell
    {

        public OutItemItemCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext != null)
            {
                Type bindingContextType = BindingContext.GetType();

                // The binding context must derive from BaseViewModel, or this cast throws; a fake
                // item becomes a zero-height row.
                if (((ViewModels.BaseViewModel)BindingContext).IsFake)
                {
                    View = new ContentView() { HeightRequest = 0 };
                }
                else
                {
                    // The match is on the simple type name, so any other type keeps the previous
                    // View.
                    switch  (bindingContextType.Name)
                    {
                        case nameof(ViewModels.MouvementViewModel):
                            View = new Views.EquipmentOutItemView();
                            break;
                        case nameof(ViewModels.PartOutItemViewModel):
                            View = new Views.PartOutItemView();
                            break;
                        case nameof(ViewModels.CommentOutItemViewModel):
                            View = new Views.CommentOutItemView();
                            break;
                    }
                }
            }

            // Called after View is replaced so the new view can take this binding context.
            base.OnBindingContextChanged();


        }


    }
}
