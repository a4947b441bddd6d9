/*
 * Runs a check list page. The constructor wires item taps, quick search and sync taps onto an
 * embedded list control. Each appearance or orientation change rebuilds that control's toolbar:
 * previous, date and next navigation, plus day, week, alerts and to-do buttons. The view model's
 * DisplayViewType decides which navigation items show and which button is highlighted. Tapping an
 * item prepares that check and shows its in/out view, and the page follows the binding context's
 * property changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using zenteNix.Cells;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.ViewModels;
using solbeRel;
using solbeRel.DependencyServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Views
{
	public partial class CheckListView : BaseView
	{
		/// <summary>
		/// Set by RefreshAlertsButton and used to highlight the alerts button. It keeps its old
		/// value if ViewModel was null.
		/// </summary>
		private StackLayout _BtAlerts;
		/// <summary>
		/// Holds the previous button, the date label and the next button. It is recreated on each
		/// refresh, so showing and hiding acts only on the current toolbar items.
		/// </summary>
		private List<View> _DateButtons;
		/// <summary>
		/// By the time OnBindingContextChanged runs, BindingContext already returns the new model.
		/// The old model can therefore only be unsubscribed through this field.
		/// </summary>
		private CheckListViewModel _SubscribedViewModel;

		public CheckListView()
		{
			InitializeComponent();

			// On affecte le nécessaire à la liste
			_ListViewCheck.ViewModelListView.ItemTapped += _checkList_Clicked;
			_ListViewCheck.ViewModelListView.GroupHeaderTemplate = new DataTemplate(typeof(CheckHeaderItemCell));
			_ListViewCheck.ViewModelListView.ItemTemplate        = new DataTemplate(typeof(CheckItemCell));
			_ListViewCheck.ViewModelListView.RowHeight           = 125;
			// The embedded list is never pushed itself, so its quick search is wired here
			_ListViewCheck.EntryQuickSearch.TextChanged += async (sender, e) => await ViewModel.SearchAsync(e.NewTextValue);

			// Gestion du click synchro
			_StackSync.SetOnTapped(MainController.Instance.SynchroController.ForceSynchro);
			// Both sync areas trigger the same forced synchronisation.
			_GridSync.SetOnTapped(MainController.Instance.SynchroController.ForceSynchro);

			Title = Translate["IS_checks"];
		}

		public override Task OnAppearing()
		{
			// The cast throws if the binding context is another type, while a null context passes
			// through as null.
			MainController.Instance.CurrentListChecks = (CheckListViewModel)BindingContext;
			// RefreshDateButtons reads ViewModel without a null check, so the binding context must
			// be set before the page appears.
			RefreshDateButtons();
			return base.OnAppearing();
		}

		protected override void OnBindingContextChanged()
		{
			// On se désabonne
			if (_SubscribedViewModel != null)
			{
				// Detach from the old view model, which the context no longer holds. This prevents
				// duplicate handlers and stops the page from reacting to a view model it no longer
				// shows.
				_SubscribedViewModel.PropertyChanged -= ViewModel_PropertyChanged;
			}

			base.OnBindingContextChanged();

			// On s'abonne
			_SubscribedViewModel = ViewModel;
			// With a null context the field is also null, so the next context change skips the
			// unsubscribe step.
			if (ViewModel != null)
			{
				ViewModel.PropertyChanged += ViewModel_PropertyChanged;
			}
		}

		/// <summary>
		/// Lorsqu'on passe en mode portrait/paysage
		/// </summary>
		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only orientation changes rebuild the toolbar, because the second-row layout depends
			// on portrait mode and screen width.
			if (e.PropertyName == nameof(CheckListViewModel.IsOrientationPortrait))
			{
				RefreshDateButtons();
			}
		}

		/// <summary>
		/// On affiche le check sélectionné
		/// </summary>
		public async void _checkList_Clicked(object sender, ItemTappedEventArgs e)
		{
			// On desactive les clicks
			_ListViewCheck.ViewModelListView.ItemTapped -= _checkList_Clicked;

			// On ouvre le check
			await ShowCheck((CheckViewModel)e.Item);
	
			// On active les cliks			
			_ListViewCheck.ViewModelListView.ItemTapped += _checkList_Clicked;
		}

		/// <summary>
		/// On affiche le check sélectionné
		/// </summary>
		public static async Task ShowCheck(CheckViewModel data)
		{
			// The check is prepared before it becomes CurrentCheck and before the view is prepared
			// with it.
			data.CreateEquipmentOut();
			data.CreatePdfList();
			data.RefreshBackgroundReport();
			MainController.Instance.CurrentCheck = data;
			await MainController.Instance.ViewController.PrepareContentView<CheckInOutView>(data).Show();
		}

		public void RefreshAlertsButton()
		{
			if (ViewModel != null)
			{
				// AddButton's returned StackLayout is stored for highlighting. Because this runs
				// after ClearButtons, the reference matches the current toolbar.
				_BtAlerts = _ListViewCheck.AddButton(null, null, "AlertIcon", ShowAlerts);
			}
		}

		/// <summary>
		/// On affiche les dates de création liées aux checks
		/// </summary>
		public void RefreshDateButtons()
		{
			// Clearing first keeps repeated calls, on every appearance and orientation change,
			// from stacking duplicate buttons.
			_ListViewCheck.ClearButtons();
			_DateButtons = new List<View>();

			// For example, portrait at width 1080 gives true, portrait at 1200 gives false, and
			// landscape always gives false.
			ViewModel.IsSecondStackLayoutButtonsVisible = ViewModel.IsOrientationPortrait && (DeviceDisplay.MainDisplayInfo.Width <= 1080);
			_DateButtons.Add(_ListViewCheck.AddButton("Back_White.png", null, null, toolBarItemPrevious_Clicked, null, false, null, ViewModel.IsSecondStackLayoutButtonsVisible));
			var label = new NorsarixLabel() { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Device)), TextColor = Color.White, VerticalOptions = LayoutOptions.CenterAndExpand };
			// The binding path is resolved against the binding context, and "{0:d}" shows the
			// culture's short date.
			label.SetBinding(Label.TextProperty, nameof(CheckListViewModel.SelectedDate), stringFormat: "{0:d}");
			// The picker is handed the binding context and the "SelectedDate" property name, so it
			// can write the chosen date back.
			label.SetOnTappedBackColor(() => PlatformServices.Get<IDS_Tools>().ShowDatePickerDialog(ViewModel.SelectedDate, BindingContext, "SelectedDate", Translator.Instance["IS_select_a_date"]));
			// The label goes into the same row that the last AddButton argument chose for the
			// previous and next buttons.
			if (ViewModel.IsSecondStackLayoutButtonsVisible)
			{
				_ListViewCheck.SecondStackLayoutButtons.Children.Add(label);
			}
			else
			{
				_ListViewCheck.StackLayoutButtons.Children.Add(label);
			}
			_DateButtons.Add(label);
			_DateButtons.Add(_ListViewCheck.AddButton("Forward_White.png", null, null, toolBarItemNext_Clicked, null, false, null, ViewModel.IsSecondStackLayoutButtonsVisible));
			var stackDay     = _ListViewCheck.AddButton(image_src: "Today_White.png"   , image_clicked: toolBarItemCalendar_Clicked);
			var stackWeek    = _ListViewCheck.AddButton(image_src: "Calendar_White.png" , image_clicked: toolBarItemCalendarSeven_Clicked);
			RefreshAlertsButton();
			_ListViewCheck.AddButton(image_src: "To_Do_White.png" , image_clicked: toolBarItemTodo_Clicked);
			// The to-do and alerts views keep the date navigation hidden.
			if (ViewModel.DisplayViewType == eTypeView.Todo)
				ShowToDo();
			else if (ViewModel.DisplayViewType == eTypeView.Alerts)
				ShowAlerts();

			// On met en évidence le bouton de la vue affichée
			foreach (StackLayout button in _ListViewCheck.GroupButtons[0])
			{
				// The foreach casts every child of the first group to StackLayout.
				button.BackgroundColor = Color.Transparent;
			}
			StackLayout buttonFocused = ViewModel.DisplayViewType switch
			{
				eTypeView.Day => stackDay,
				eTypeView.Week => stackWeek,
				eTypeView.Alerts => _BtAlerts,
				_ => null,
			};
			if (buttonFocused is not null)
			{ 
				buttonFocused.BackgroundColor = Colors.Instance.Button_Background_Selected;
			}
		}

		/// <summary>
		/// Does the same as ShowToDo. The highlight only changes on the next RefreshDateButtons.
		/// </summary>
		private void toolBarItemTodo_Clicked()
		{
			foreach (View button in _DateButtons)
			{
				button.IsVisible = false;
			}

			ViewModel.DisplayViewType = eTypeView.Todo;
			ViewModel.IsSecondStackLayoutButtonsVisible = false;
		}

		/// <summary>
		/// Serves both as the alerts button handler and for restoring the Alerts view during a
		/// refresh.
		/// </summary>
		private void ShowAlerts()
		{
			foreach (View button in _DateButtons)
			{
				button.IsVisible = false;
			}

			ViewModel.DisplayViewType = eTypeView.Alerts;
			ViewModel.IsSecondStackLayoutButtonsVisible = false;
		}

		private void ShowToDo()
		{
			foreach (View button in _DateButtons)
			{
				button.IsVisible = false;
			}

			ViewModel.DisplayViewType = eTypeView.Todo;
			ViewModel.IsSecondStackLayoutButtonsVisible = false;
		}

		private void toolBarItemPrevious_Clicked()
		{
			eTypeView eType = ViewModel.DisplayViewType;
			// Date drops the time of day. The step in days is the enum's underlying value, so the
			// enum values set how far each view moves.
			ViewModel.SelectedDate = ViewModel.SelectedDate.Date.AddDays(-(short)eType);
		}

		private void toolBarItemNext_Clicked()
		{
			eTypeView eType = ViewModel.DisplayViewType;
			ViewModel.SelectedDate = ViewModel.SelectedDate.Date.AddDays((short)eType);
		}

		private void toolBarItemCalendar_Clicked()
		{
			foreach (View button in _DateButtons)
			{
				button.IsVisible = true;
			}

			ViewModel.DisplayViewType = eTypeView.Day;
			// Restores the same second-row rule as RefreshDateButtons, whereas the to-do and
			// alerts views force it off.
			ViewModel.IsSecondStackLayoutButtonsVisible = ViewModel.IsOrientationPortrait && (DeviceDisplay.MainDisplayInfo.Width <= 1080);
		}

		private void toolBarItemCalendarSeven_Clicked()
		{
			foreach (View button in _DateButtons)
			{
				button.IsVisible = true;
			}
			ViewModel.DisplayViewType = eTypeView.Week;
			ViewModel.IsSecondStackLayoutButtonsVisible = ViewModel.IsOrientationPortrait && (DeviceDisplay.MainDisplayInfo.Width <= 1080);
		}

		/// <summary>
		/// A null context yields null here, and any other type throws.
		/// </summary>
		public CheckListViewModel ViewModel => (CheckListViewModel)BindingContext;
	}
}
