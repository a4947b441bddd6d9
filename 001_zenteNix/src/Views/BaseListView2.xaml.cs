/*
 * A base list page that shows a list of view models with a quick-search entry and one or two rows
 * of tappable image or text buttons, and that routes row taps to a detail view.
 * OnBindingContextChanged adds or removes the filter and add buttons according to the view model's
 * CanFilter and CanAdd. OnPushing wires search, tap and the selection binding, and OnPopped undoes
 * that wiring and resets the view model. OnTapped either prepares a new detail view or rebinds the
 * tracked one, and keeps it in _ViewDetail until its Popped event clears it.
 */
using zenteNix.Cells;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.Models;
using zenteNix.ViewModels;
using zenteNix.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Views
{
  public abstract partial class BaseListView : BaseView, IGenerateToolbarItems
  {
    /// <summary>
    /// Buttons added with a group number, keyed by that number; tapping any of them clears the
    /// background of every button in the same list and highlights only the tapped one, giving
    /// radio-style selection.
    /// </summary>
    protected Dictionary<int, List<StackLayout>> _GroupButtons = new Dictionary<int, List<StackLayout>>();
    public BaseListView() : base()
    {
      InitializeComponent();
      _ViewModelListView.ItemTemplate
        = new DataTemplate(
          typeof(DefaultItemCell)
        );
    }

    public StackLayout StackLayoutButtons
    {
      get
      {
        return _StackLayoutButtons;
      }
    }

    public StackLayout SecondStackLayoutButtons
    {
      get
      {
        return _SecondStackLayoutButtons;
      }
    }

    public Components.NorsarixLabel LabelTitleFilter
    {
      get
      {
        return _LabelTitleFilter;
      }
    }

    protected BaseListViewModel ListViewModel
    {
      get
      {
        // Null whenever the binding context is not a BaseListViewModel.
        return BindingContext as BaseListViewModel;
      }
    }

    public Type ViewDetailType { get; set; }

    public bool AllowBack { get; set; }

    public ESelection SelectionMode { get; set; }

    StackLayout _BtAdd = null;
    StackLayout _BtFilter = null;

    bool _IsTitleVisible = false;
    public bool IsTitleVisible
    {
      get
      {
        return _IsTitleVisible;
      }
      set
      {
        if (_IsTitleVisible != value)
        {
          _IsTitleVisible = value;
          OnPropertyChanged();
        }
      }
    }

    protected override void OnParentSet()
    {
      base.OnParentSet();
      // The title is shown only on desktop, only when this page is not the master view and only
      // when the view model has a non-blank title; this is re-evaluated each time the page gets a
      // parent.
      if (MainController.DeviceIdiom == TargetIdiom.Desktop && MainController.Instance.ViewController.MasterView != this && ListViewModel != null && !string.IsNullOrWhiteSpace(ListViewModel.Title))
      {
        IsTitleVisible = true;
      }
      else
      {
        IsTitleVisible = false;
      }
    }

    public Dictionary<int, List<StackLayout>> GroupButtons
    {
      get
      {
        return _GroupButtons;
      }
    }

    /// <summary>
    /// Builds one button as a StackLayout holding either an Image (no title) or a white translated
    /// label (title given), attaches tap handlers and places it in the first or second row. If both
    /// actionOnTapped and taskOnTapped are given, both setup calls are made; with neither, the
    /// button has no tap handler from this method.
    /// </summary>
    public StackLayout AddButton(
      ImageSource icon = null,
      string title = null,
      string bindingImageSource = null,
      Action actionOnTapped = null,
      Func<Task> taskOnTapped = null,
      bool insertButtonBefore = false,
      int? group = null,
      bool addToSecondLayout = false)
    {
      // Passing both image kinds throws; passing neither with no title still adds an Image with no
      // source.
      if (icon != null && bindingImageSource != null){throw new ArgumentException("icon or bindingImageSource only.");}
      StackLayout newButton = new StackLayout()
      {
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalOptions = LayoutOptions.End,
        Padding = 0
      };
      // title is a translation key: the label shows Translate[title], not title itself.
      if (title == null)
      {
        Image image = new Image { BackgroundColor = Color.Transparent, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Fill };
        newButton.Children.Add(image);

        if (icon != null)
        {
          image.Source = icon;
        }
        if (bindingImageSource != null)
        {
          image.SetBinding(Image.SourceProperty, bindingImageSource);
        }
      }
      else
      {
        Components.NorsarixLabel label = new Components.NorsarixLabel
        {
          Text = Translate[title],
          BackgroundColor = Color.Transparent,
          VerticalOptions = LayoutOptions.CenterAndExpand,
          HorizontalOptions = LayoutOptions.CenterAndExpand,
          FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Components.NorsarixLabel)),
          TextColor = Color.White
        };
        newButton.Padding = new Thickness(5,0);
        newButton.Children.Add(label);
      }

      if (group != null)
      {
        List<StackLayout> group_buttons = null;
        // The first button of a group creates its list, and later ones append to it, so list order
        // follows call order.
        if (_GroupButtons.TryGetValue(group.Value, out group_buttons) == false)
        {
          group_buttons = new List<StackLayout>();
          _GroupButtons[group.Value] = group_buttons;
        }
        group_buttons.Add(newButton);
      }


      if (taskOnTapped != null)
      {
        if (group != null)
        {
          // The lambda reads _GroupButtons[group.Value] at tap time, so buttons added to the group
          // after this one are also reset.
          newButton.SetOnTappedAsync(async () =>
          {
            foreach (var b in _GroupButtons[group.Value])
            {
              b.BackgroundColor = Color.Transparent;
            }
            newButton.BackgroundColor = Colors.Instance.Button_Background_Selected;
            await taskOnTapped();
          }, 1);
        }
        else
        {
          newButton.SetOnTappedBackColorAsync(async () => { await taskOnTapped(); });
        }
      }

      if (actionOnTapped != null)
      {
        if (group != null)
        {
          newButton.SetOnTapped(() =>
          {
            foreach (var b in _GroupButtons[group.Value])
            {
              b.BackgroundColor = Color.Transparent;
            }
            newButton.BackgroundColor = Colors.Instance.Button_Background_Selected;
            actionOnTapped();
            return;
          }, 1);
        }
        else
        {
          newButton.SetOnTappedBackColor(() => { actionOnTapped(); return; });
        }
      }
      if (insertButtonBefore)
      {
        if (addToSecondLayout)
        {
          // The second row has no filter-count label, so "before" is its first slot.
          _SecondStackLayoutButtons.Children.Insert(0, newButton);
        }
        else
        {
          // Index 1 keeps child 0, the filter-count label, in place.
          _StackLayoutButtons.Children.Insert(1, newButton);
        }
      }
      else
      {
        if (addToSecondLayout)
        {
          _SecondStackLayoutButtons.Children.Add(newButton);
        }
        else
        {
          _StackLayoutButtons.Children.Add(newButton);
        }
      }
      return newButton;
    }

    /// <summary>
    /// A radio-style button of group 0.
    /// </summary>
    public StackLayout AddButton(ImageSource image_src, Action image_clicked)
    {
      // The image is passed as icon, so the button has no text. Every button added through this
      // overload shares group 0, so tapping one deselects all the others.
      return AddButton(icon: image_src, actionOnTapped: image_clicked, group: 0);
    }

    public void RemoveButton(StackLayout button)
    {
      // Removes only from the first row; the button's entry in GroupButtons is left as it is.
      _StackLayoutButtons.Children.Remove(button);
    }

    public void ClearButtons()
    {
      var children = _StackLayoutButtons.Children.ToList();
      // Child 0 is the filter-count label from the XAML and must survive, as must the filter and
      // add buttons, created only once, so only the other buttons after it are removed. The second
      // row has no such label and is cleared entirely.
      children.RemoveAt(0);
      children.RemoveAll(b => b == _BtFilter || b == _BtAdd);
      foreach (var button in children)
      {
        _StackLayoutButtons.Children.Remove(button);
      }
      _SecondStackLayoutButtons.Children.Clear();
    }

    /// <summary>
    /// On the master view, each text change first asks the device controller to pop the detail
    /// view, and a Cancel result reverts the change instead of searching.
    /// </summary>
    async void _EntryQuickSearch_TextChanged(object sender, TextChangedEventArgs e)
    {
      bool allow = true;
      if (this == MainController.Instance.ViewController.MasterView)
      {
        allow = (await MainController.Instance.DeviceController.PopDetailView() != eValidationResult.Cancel);
      }
      if (allow)
      {
        await ListViewModel.SearchAsync(e.NewTextValue, true);
      }
      else
      {
        // The handler is detached while OldTextValue is written back, so the revert does not
        // re-enter this method and start another pop and search.
        _EntryQuickSearch.TextChanged -= _EntryQuickSearch_TextChanged;
        _EntryQuickSearch.Text = e.OldTextValue;
        _EntryQuickSearch.TextChanged += _EntryQuickSearch_TextChanged;
      }
    }

    public async void _ViewModelListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
      // OnTapped runs first and records the old selection, so a rejected detail view can restore
      // it; the tapped item is selected only afterwards.
      await OnTapped(e.Item as BaseViewModel);
      ViewModelListView.SelectedItem = e.Item;
    }

    protected virtual async Task ShowFilterMenu()
    {
      // Keys are the texts shown in the sheet, so two filters with the same title collapse into
      // one entry, and the later one wins.
      Dictionary<string, Func<Task>> actions = new Dictionary<string, Func<Task>>();
      if (ListViewModel.SearchFilters.Default.FilterTitle != null)
      {
        actions[Translate["IS_default"] + " (" + ListViewModel.SearchFilters.Default.FilterTitle + ")"] = DefaultFilter;
      }
      else
      {
        actions[Translate["IS_default"]] = DefaultFilter;
      }

      // Reloads the stored filters from the start before they are enumerated.
      ListViewModel.SearchFilters.ResetOffset();
      ListViewModel.SearchFilters.ReadNextData();

      foreach (SearchFilterViewModel filter in ListViewModel.SearchFilters)
      {
        // Each lambda captures its own loop variable, so each entry applies the filter it was
        // built from.
        actions[filter.FilterTitle] = () => { return ApplyFilter(filter); };
      }
      actions[Translate["IS_add"]] = NewFilter;
      if (ListViewModel.CurrentFilter != null && ListViewModel.CurrentFilter.IsEditable == true)
      {
        actions[Translate["IS_modifycurrent"]] = EditFilter;
      }

        
      string chosen = await MainController.Instance.ViewController.CurrentPage.DisplayActionSheet(
        Translate["IS_filters"],
        Translate["IS_cancel"],
        null,
        actions.Keys.ToArray()
      );
      // Cancel is added after the sheet is shown, so it is not listed as a button, but a returned
      // cancel text still maps to a no-op action.
      actions[Translate["IS_cancel"]] = CancelMenuFilter;
      if (chosen != null)
      {
        await actions[chosen]();
      }
    }

    async Task DefaultFilter()
    {
      await ApplyFilter(ListViewModel.SearchFilters.Default);
    }

    public async Task ApplyFilter(SearchFilterViewModel filter)
    {
      // GetByFilter runs on a thread-pool thread. Result_Saved may pass a null filter here.
      await Task.Run(() => { ListViewModel.GetByFilter(filter); });
      if (this == MainController.Instance.ViewController.MasterView)
      {
        // On the master view, the open detail view is popped after filtering, and the validation
        // result is ignored.
        await MainController.Instance.DeviceController.PopDetailView();
      }
    }

    async Task NewFilter()
    {
      // The new filter gets a fresh GUID and the list's view model type name, copies each template
      // criterium into its own criterium with the same FieldName, and copies the template's sort
      // fields.
      SearchFilterViewModel search_filter = (SearchFilterViewModel)await ListViewModel.SearchFilters.CreateNewViewModel();
      search_filter.IsEditable = true;
      search_filter.SearchViewModelName = ListViewModel.ViewModelType.Name;
      foreach (SearchCriteriumViewModel my_criterium in ListViewModel.SearchFilters.TemplateFilter.Items)
      {
        SearchCriteriumViewModel criterium = search_filter.CriteriumList[my_criterium.FieldName];
        criterium.Value = my_criterium.Value;
        criterium.FieldName = my_criterium.FieldName;
        criterium.Operator = my_criterium.Operator;
        criterium.CategoryTitle = my_criterium.CategoryTitle;
        criterium.SQL = my_criterium.SQL;
      }
      search_filter.SortFieldList.Items.AddRange(ListViewModel.SearchFilters.TemplateFilter.SortFieldList);
      search_filter.SearchFilter_GUID = Guid.NewGuid();// Giving a new GUID, to be sure it is a new filter
      SearchFilterDetailView view = MainController.Instance.ViewController.PrepareContentView<SearchFilterDetailView>(search_filter);
      // Saved is subscribed only after Show has returned.
      await view.Show(true);
      if (view != null)
      {
        view.Saved += Result_Saved;
      }
    }

    async Task EditFilter()
    {
      // Only an editable current filter is opened. Its model is marked deletable first, and both
      // Saved and Deleted lead back to ApplyFilter.
      if (ListViewModel != null && ListViewModel.CurrentFilter.IsEditable == true)
      {
        var view = MainController.Instance.ViewController.PrepareContentView<SearchFilterDetailView>(ListViewModel.CurrentFilter);
        ListViewModel.CurrentFilter.BaseModel.IsDeletable = true;
        view.Saved += Result_Saved;
        view.Deleted += Result_Deleted;
        await view.Show();
      }
    }

    async void Result_Deleted(BaseValidationView sender)
    {
      // Each result handler unsubscribes itself first, so one subscription reacts once. Deleting a
      // filter falls back to the default filter.
      sender.Deleted -= Result_Deleted;
      await ApplyFilter(ListViewModel.SearchFilters.Default);
    }

    async void Result_Saved(BaseValidationView sender)
    {
      sender.Saved -= Result_Saved;
      SearchFilterViewModel viewModelFilter = sender.BindingContext as SearchFilterViewModel;
      // A filter flagged as deleted, or a binding context that is not a SearchFilterViewModel,
      // results in ApplyFilter(null).
      if (viewModelFilter != null && viewModelFilter.IsDeleted == false)
      {
        await ApplyFilter(viewModelFilter);
      }
      else
      {
        await ApplyFilter(null);
      }
    }

    async Task CancelMenuFilter()
    {
      // An awaitable no-op, so Cancel can sit in the action dictionary with the other entries.
      await Task.Run(() =>
      {
      });
    }

    /// <summary>
    /// Acts only when ViewDetailType is set, the model is not null, and either selection is
    /// Optional or the model is new. AddNewEntity therefore opens a detail view even when selection
    /// is not Optional.
    /// </summary>
    protected virtual async Task OnTapped(BaseViewModel viewModel)
    {
      _PreviousSelectedItem = ViewModelListView.SelectedItem;
      bool tabIsVisible = false;
      // Only the desktop master view passes true for the first two Show arguments; every other
      // case passes false.
      if (MainController.DeviceIdiom == TargetIdiom.Desktop)
      {
        tabIsVisible = (this == MainController.Instance.ViewController.MasterView);
      }
      if (ViewDetailType != null && viewModel != null && (SelectionMode == ESelection.Optional || viewModel.IsNew == true))
      {
        // A new detail view is prepared when none is tracked, when its type differs, or when it is
        // a tabbed view whose inner ViewDetail has a different type; otherwise the tracked view is
        // reused.
        if( _ViewDetail == null
            || _ViewDetail.GetType() != ViewDetailType 
            || (_ViewDetail is BaseTabbedView && ((BaseTabbedView)_ViewDetail) != null && ((BaseTabbedView)_ViewDetail).ViewDetail.GetType() != ViewDetailType)

        )
        {
          BaseView viewDetail = MainController.Instance.ViewController.PrepareContentView(ViewDetailType, viewModel);
          // The callback keeps the view only if it reports valid; otherwise it restores the
          // previous selection on the UI thread.
          await viewDetail.Show(
            tabIsVisible,
            tabIsVisible,
            (valid) =>
            {
              if (valid == true)
              {
                _ViewDetail = viewDetail;
              }
              else
              {
                ToolsUI.RunOnUiThread(() => {
                  RestorePreviousSelectedItem();
                });
              }
            }
          );
        }
        else
        {
          // Popping may raise Popped, and viewDetail_Popped then sets _ViewDetail to null; the
          // local copy puts it back so the same view can be rebound and shown again.
          var currentDetailView = _ViewDetail;
          eValidationResult validationResult = await MainController.Instance.DeviceController.PopDetailView();
          _ViewDetail = currentDetailView;
          if (validationResult != eValidationResult.Cancel)
          {
            _ViewDetail.BindingContext = viewModel;
            await _ViewDetail.Show(true);
          }
        }
        // A first show that was invalid leaves no detail view to follow.
        if (_ViewDetail == null)
        {
          return;
        }
        // Both handlers are removed again in viewDetail_Popped, which pairs each tap's
        // subscription with one pop.
        _ViewDetail.Popped += viewDetail_Popped;
        if (_ViewDetail is BaseValidationView)
        {
          ((BaseValidationView)_ViewDetail).Saved += viewDetail_Saved;
        }
      }
      return;
    }

    /// <summary>
    /// A deleted model is removed from the list; any other model raises PropertyChanged with an
    /// empty name (every property). In both cases the list then reloads from the first page.
    /// </summary>
    protected virtual void viewDetail_Saved(BaseValidationView sender)
    {
      var editedModel = (sender.BindingContext as BaseViewModel);
      if (editedModel.IsDeleted == true)
      {
        ListViewModel.Delete(editedModel);
      }
      else
      {
        editedModel.RaisePropertyChanged("", false);
      }
      ListViewModel.ResetOffset();
      ListViewModel.ReadNextData();
    }

    protected virtual void viewDetail_Popped(BaseView sender)
    {
      sender.Popped -= viewDetail_Popped;
      if (sender is BaseValidationView)
      {
        ((BaseValidationView)sender).Saved -= viewDetail_Saved;
      }
      // Clears the selection through the view model, which reaches the ListView through the
      // two-way SelectedItem binding.
      ListViewModel.SelectedItem = null;
      _ViewDetail = null;
    }
    object _PreviousSelectedItem;
    BaseView _ViewDetail;

    /// <summary>
    /// ItemTapped is detached while the selection is set, and finally reattaches it even if setting
    /// throws.
    /// </summary>
    void RestorePreviousSelectedItem()
    {
      try
      {
        ViewModelListView.ItemTapped -= _ViewModelListView_ItemTapped;
        ViewModelListView.SelectedItem = _PreviousSelectedItem;
      }
      finally
      {
        ViewModelListView.ItemTapped += _ViewModelListView_ItemTapped;
      }
    }

    public Components.NorsarixListView ViewModelListView
    {
      get { return _ViewModelListView; }
    }

    public Components.NorsarixEntry EntryQuickSearch
    {
      get { return _EntryQuickSearch; }
    }

    public virtual void SetBindingSelectedItem()
    {
      // A two-way binding to SelectedItem on the binding context, so a selection in the list and
      // in the view model follow each other.
      ViewModelListView.SetBinding(ListView.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);
    }

    /// <summary>
    /// Handlers attached here are detached in OnPopped, so repeated push and pop cycles do not
    /// stack handlers.
    /// </summary>
    public override void OnPushing()
    {
      base.OnPushing();
      SetBindingSelectedItem();
      _EntryQuickSearch.TextChanged += _EntryQuickSearch_TextChanged;
      ViewModelListView.ItemTapped += _ViewModelListView_ItemTapped;
    }

    public override void OnPushed()
    {
      var myBindingContext = this.BindingContext as BaseListViewModel;
      if (myBindingContext != null)
      {
        // Each push starts a fresh load from the first page.
        myBindingContext.ResetOffset();
        myBindingContext.ReadNextData();
      }
      base.OnPushed();
    }

    public override void OnPopped()
    {
      base.OnPopped();
      var myBindingContext = this.BindingContext as BaseListViewModel;
      if (myBindingContext != null)
      {
        myBindingContext.ResetOffset();
        myBindingContext.ResetQuickFilter();
      }
      // The binding is removed before SelectedItem is cleared so that null is not written back
      // into the view model. TextChanged is detached before the text is cleared so that clearing
      // does not start a search.
      ViewModelListView.RemoveBinding(ListView.SelectedItemProperty);
      _EntryQuickSearch.TextChanged -= _EntryQuickSearch_TextChanged;
      _EntryQuickSearch.ClearValue(Entry.TextProperty);
      ViewModelListView.ItemTapped -= _ViewModelListView_ItemTapped;
      _ViewModelListView.SelectedItem = null;
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      if (ListViewModel != null)
      {
        if (ListViewModel.CanFilter)
        {
          // The filter and add buttons are created once and reused when the binding context
          // changes; a button that is no longer allowed is removed from the row and created again
          // once allowed.
          if (_BtFilter == null)
          {
            // The strings convert implicitly to file image sources. The button is added to the end
            // of the first row.
            _BtFilter = AddButton(icon: "Filter_White.png", actionOnTapped: null, taskOnTapped: ShowFilterMenu);
          }
        }
        else
        {
          if (_BtFilter != null)
          {
            this._StackLayoutButtons.Children.Remove(_BtFilter);
            _BtFilter = null;
          }
        }

        if (ListViewModel.CanAdd)
        {
          if (_BtAdd == null)
          {
            _BtAdd = AddButton(icon: "Add_Row_White.png", actionOnTapped: null, taskOnTapped: AddNewEntity);
          }
        }
        else
        {
          if (_BtAdd != null)
          {
            this._StackLayoutButtons.Children.Remove(_BtAdd);
            _BtAdd = null;
          }
        }
      }
    }

    public async Task AddNewEntity()
    {
      // Flagging the model as new and editable lets OnTapped open the detail view whatever
      // SelectionMode is.
      BaseViewModel model = await ListViewModel.CreateNewViewModel();
      model.IsNew = true;
      model.IsEditable = true;
      await OnTapped(model);
    }

    public virtual List<ToolbarItem> GenerateToolbarItems()
    {
      List<ToolbarItem> list = new List<ToolbarItem>();
      if (this.AllowBack)
      {
        list.Add(MainController.Instance.ViewController.GenerateBackToolbarItem(ToolbarItemOrder.Primary));
      }
      // Drops a null back item, so the returned list contains only real toolbar items.
      return list.Where(item => item != null).ToList();
    }
  }
}
