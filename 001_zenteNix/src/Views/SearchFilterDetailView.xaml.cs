using System;
using System.Collections.Generic;
using System.Linq;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using zenteNix.Cells;
using zenteNix.Components;
using zenteNix.Controllers;
using SearchFilter = zenteNix.ViewModels.SearchFilterViewModel;

namespace zenteNix.Views
{
    public partial class SearchFilterDetailView : BaseValidationView, IGenerateToolbarItems
	{
        public SearchFilterDetailView()
        {
            InitializeComponent();

            // Grouping is on because the list is bound to the view model's Groups, so each item is
            // shown as a group of cells.
            this._FilterListView.IsGroupingEnabled = true;
            IncludePropertiesChanged.AddParams("FilterTitle", "Value");

            this.PopOnSave = true;
        }

        public override List<ToolbarItem> GenerateToolbarItems()
        {
            var list = new List<ToolbarItem>();

            list.AddRange(base.GenerateToolbarItems());

            list.Add(MainController.Instance.ViewController.GenerateBackToolbarItem(ToolbarItemOrder.Primary));

            // Either source may yield null items; filtering them keeps only real toolbar items in
            // the returned list.
            return list.Where(item => item != null).ToList();
        }

        public override void OnPushing()
        {
            base.OnPushing();

            // The items binding is attached when the view is pushed and removed again in
            // OnDeleting, so both must stay paired.
            this._FilterListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding(nameof(SearchFilter.Groups)));
        }

        public override void OnDeleting()
        {
            // The binding is dropped before the base teardown runs.
            this._FilterListView.RemoveBinding(ItemsView<Cell>.ItemsSourceProperty);

            base.OnDeleting();
        }
    }
}
