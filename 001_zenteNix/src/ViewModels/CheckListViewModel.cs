/*
 * Lists checks grouped by day and filtered by the chosen view: a day, the culture's week, overdue
 * alerts or today's to-do items. The constructor sets up the quick search fields, the grouping and
 * two reusable filters: one for alerts and one for to-do items. Changing SelectedDate or
 * DisplayViewType calls RefreshChecks. RefreshChecks builds or reuses a filter, loads the list
 * through the base class and then raises change notices for the alert count and icon.
 */
using System;
using System.Globalization;
using zenteNix.Enums;

namespace zenteNix.ViewModels
{
    public class CheckListViewModel : BaseGroupListViewModel<CheckViewModel, CheckGroupViewModel>
    {
        /// <summary>
        /// Reused across refreshes. RefreshChecks resets its cutoff date and may pass this same
        /// object to GetByFilter.
        /// </summary>
        private SearchFilterViewModel _AlertFilter;
        private SearchFilterViewModel _ToDoFilter;
        private DateTime _SelectedDate;
        private eTypeView _DisplayViewType;

        public SearchFilterViewModel AlertFilter
        {
            get { return _AlertFilter; }
         }
        public SearchFilterViewModel ToDoFilter
        {
            get { return _ToDoFilter; }
        }
        /// <summary>
        /// Runs a database count on every read. AlertIcon and RefreshChecks each read it, so one
        /// refresh can run several counts.
        /// </summary>
        public int AlertsCount
        {
            get { return GetCountByFiltersDatabase(this.ViewModelType, this._AlertFilter, null);}
        }
        public string AlertIcon
        {
            get
            { 
                // Worked examples: 0 alerts gives null, 3 gives Alert3_White.png, and 12 gives
                // Alert10_White.png. Exactly 10 takes the last branch and gives the same file name
                // as 12.
                if (AlertsCount <= 0)
                    return null;
                else if (AlertsCount > 10)
                    return "Alert10_White.png";
                else
                    return "Alert" + AlertsCount.ToString() + "_White.png";
            }
        }

        public CheckListViewModel() : base()
        {
            QuickFilter.AddFields(new string[] { "CheckTitle",
                                                       "Equipment_.Nature", "Equipment_.Make", "Equipment_.Type", "Equipment_.ID",
                                                       "ContractID", "Contract.Customer.Name", "SignatoryName",
                                                       "Contract.CashCustomerAddress.Name", "Contract.DeliveryAddress.Address1", "Contract.DeliveryAddress.Address2",
                                                       "Contract.DeliveryAddress.ZipCode", "Contract.DeliveryAddress.City",
                                                       "Contract.CashCustomerAddress.Address1", "Contract.CashCustomerAddress.Address2", "Contract.CashCustomerAddress.ZipCode", "Contract.CashCustomerAddress.City"
                                                       });
            // Saved filters start from the quick search fields and the date sort.
            SearchFilters.TemplateFilter.AddFields(System.Linq.Enumerable.ToArray(QuickFilter.CriteriumDico.Keys));
            SearchFilters.TemplateFilter.SortFieldList.Items.Add(new SortFieldViewModel() { Field = "CheckDate" });
            this.GroupFieldName = "CheckDate";
            // This gives the day of the sort field named in GroupFieldName, whose direction orders the groups.
            this.GroupFieldFunc = vm => vm.CheckDateForGrouping;
            this._DisplayViewType = eTypeView.Day;

            //AlertFilter
            this._AlertFilter = new SearchFilterViewModel(typeof(CheckViewModel));
            // Overdue means dated before today with Status 0. Each refresh moves the cutoff to
            // the current day.
            this._AlertFilter["CheckDate"].Value = DateTime.Today;
            // The comparison is strict, so a check dated exactly at today's midnight is not an
            // alert.
            this._AlertFilter["CheckDate"].Operator = eTypeOperator.LowerThan;
            this._AlertFilter["Status"].Value = (int)eCheckStatus.ToDo;
            this._AlertFilter["Status"].Operator = eTypeOperator.Equals;
            // A SynchroInProgress criterion of false is set here. RefreshChecks sets it again on
            // whichever filter it uses.
            this._AlertFilter["SynchroInProgress"].Value = false;
            this._AlertFilter.FilterTitle = this.Translate["IS_alerts_view"];


            //ToDoFilter
            this._ToDoFilter = new SearchFilterViewModel(typeof(CheckViewModel));
            // Two criterion keys point at the same CheckDate field, so one filter can hold both a
            // lower and an upper bound.
            this._ToDoFilter["CheckDateMin"].FieldName = "CheckDate";
            // _SelectedDate still has its default value here. RefreshChecks overwrites both bounds
            // with today's date before this filter is used.
            this._ToDoFilter["CheckDateMin"].Value = _SelectedDate;
            this._ToDoFilter["CheckDateMin"].Operator = eTypeOperator.GreaterThanEquals;
            this._ToDoFilter["CheckDateMax"].FieldName = "CheckDate";
            this._ToDoFilter["CheckDateMax"].Value = _SelectedDate.AddDays(1.0);
            this._ToDoFilter["CheckDateMax"].Operator = eTypeOperator.LowerThan;
            this._ToDoFilter["Status"].Value = (int)eCheckStatus.ToDo;
            this._ToDoFilter["Status"].Operator = eTypeOperator.Equals;
            this._ToDoFilter.FilterTitle = this.Translate["AM_Todo_today"];
            this._ToDoFilter["SynchroInProgress"].Value = false;

            this.SortFields.Add(new SortFieldViewModel() { Field = "CheckDate" });
        }

        public DateTime SelectedDate
        {
            get { return this._SelectedDate; }
            // The refresh runs before the notice, so listeners see the new date only after the
            // list has been reloaded.
            set {
                if (_SelectedDate != value)
                {
                    this._SelectedDate = value;
                    this.RefreshChecks();
                    this.RaisePropertyChanged("SelectedDate");
                }
            }
        }

        public DateTime? LastSynchroDate
        {
            // Reads the shared setup on every access. This class raises no change notice for it.
            get { return App.Setup.LastSynchroDate; }
         }

        public void RefreshChecks()
        {
            SearchFilterViewModel displayFilter = new SearchFilterViewModel(typeof(CheckViewModel));
            // The alert cutoff moves to the current day before anything below counts or loads
            // alerts.
            this._AlertFilter["CheckDate"].Value = DateTime.Today;

            // When the alert view has nothing to show, it falls back to today's day view. Both
            // setters call RefreshChecks again, so the switch below reads the updated view type.
            if (this.DisplayViewType == eTypeView.Alerts && this.AlertsCount==0)
            {
                //No alert
                this.SelectedDate = DateTime.Today;
                this.DisplayViewType = eTypeView.Day;
            }
            switch (this.DisplayViewType)
            {
                case eTypeView.Week:
                    DayOfWeek fdow = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    DayOfWeek dow = this.SelectedDate.DayOfWeek;
                    // Steps back to the culture's first day of the week. With Monday first and a
                    // Wednesday selected, the offset is 1 - 3 = -2. With a Sunday selected, the
                    // offset is 1 - 0 = 1, which becomes -6, giving the previous Monday.
                    int offset = fdow - dow;
                    if (offset > 0)
                        offset -= 7;
                    // Date drops the time of day, so the week starts at midnight.
                    DateTime startOfWeek = SelectedDate.AddDays(offset).Date;
                    // The week ends before midnight of the next week's first day.
                    DateTime endOfWeek = startOfWeek.AddDays(7);

                    displayFilter["CheckDateMin"].FieldName = "CheckDate";
                    displayFilter["CheckDateMin"].Value = startOfWeek;
                    displayFilter["CheckDateMin"].Operator = eTypeOperator.GreaterThanEquals;
                    displayFilter["CheckDateMax"].FieldName = "CheckDate";
                    displayFilter["CheckDateMax"].Value = endOfWeek;
                    displayFilter["CheckDateMax"].Operator = eTypeOperator.LowerThan;
                    displayFilter.FilterTitle = this.Translate["IS_week_view"];

                    break;
                case eTypeView.Day:
                    displayFilter["CheckDateMin"].FieldName = "CheckDate";
                    // Unlike the week case, the bounds use SelectedDate as stored, including any
                    // time of day.
                    displayFilter["CheckDateMin"].Value = _SelectedDate;
                    displayFilter["CheckDateMin"].Operator = eTypeOperator.GreaterThanEquals;
                    displayFilter["CheckDateMax"].FieldName = "CheckDate";
                    // The day ends before midnight of the next day.
                    displayFilter["CheckDateMax"].Value = _SelectedDate.AddDays(1.0);
                    displayFilter["CheckDateMax"].Operator = eTypeOperator.LowerThan;
                    displayFilter.FilterTitle = this.Translate["IS_day_view"];
                    break;

                case eTypeView.Alerts:
                    // Shares the alert filter object itself, so the SynchroInProgress write below
                    // changes _AlertFilter too.
                    displayFilter = this._AlertFilter;
                    break;
                case eTypeView.Todo:
                    displayFilter = this._ToDoFilter;
                    // To-do always means today, whatever SelectedDate is, and these bounds replace
                    // those set in the constructor.
                    displayFilter["CheckDateMin"].Value = DateTime.Today;
                    displayFilter["CheckDateMax"].Value = DateTime.Today.AddDays(1);
                    break;
            }
            displayFilter["SynchroInProgress"].Value = false;
            this.GetByFilter(displayFilter);
            this.ReadNextData();
            // The alert cutoff has just moved, so bindings must fetch the count and icon again.
            this.RaisePropertyChanged("AlertsCount");
            this.RaisePropertyChanged("AlertIcon");
         }

        public int GetAlertsCount()
        {
            // Uses the same query as AlertsCount, for callers that want a method instead of a
            // property.
            return GetCountByFiltersDatabase(this.ViewModelType, this._AlertFilter, null);
         }

        public eTypeView DisplayViewType
        {
            get { return _DisplayViewType; }
            set
            {
                // Setting the same value does nothing, so no reload and no notice happen.
                if (_DisplayViewType != value)
                {
                    _DisplayViewType = value;
                    this.RefreshChecks();
                    this.RaisePropertyChanged("DisplayViewType");
                }
            }
        }
    }
}
