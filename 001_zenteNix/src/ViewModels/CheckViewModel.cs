/*
 * Holds one check record of the mat_chk table for display and editing. Most properties are stored
 * through GetInputValue and SetInputValue and tied to a column by their Input attribute; display,
 * workflow and layout properties are computed from them. StartDateTime, EndDateTime and Status
 * decide the workflow step through IsCheckStartable and IsCheckEndable, and reading IsCheckEndable
 * also sets IsEditable and the cached flag behind AllowSignature, SignatureIcon and
 * SignatureColor. Related lists are built on demand with SearchFilterViewModel filters: pictures
 * and PDFs match the check's GUID, and rented, subleased, part and comment items match the
 * contract's GUID. CreateEquipmentOut must run before GetOutItemsListViewModel, and CreatePdfList
 * before RefreshPdfList.
 */
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Enums;
using zenteNix.Helpers;
using zenteNix.Models;
using solbeRel;
using solbeRel.DependencyServices;
using SQLite.Net.Attributes;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// Check view model whose primary key column is the CheckViewModel_Guid property named here;
    /// the generic argument ties it to the mat_chk model.
    /// </summary>
    [GuidColumn("CheckViewModel_Guid")]
    public class CheckViewModel : BaseViewModel<mat_chk>
    {
        #region fields
        /// <summary>
        /// Starts black; changed only as a side effect of reading StatusDisplayed.
        /// </summary>
        private Color _StatusColor = Color.Black;
        private bool _IsPDFModified;
        /// <summary>
        /// Image file name chosen by RefreshBackgroundReport; stays null until that method first
        /// runs.
        /// </summary>
        private string _BackgroundReport;
        private bool _IsBackgroundReport;

        /// <summary>
        /// Last result computed by the IsCheckEndable getter. AllowSignature reads this field and
        /// not the getter, so it is only as current as the last read of IsCheckEndable.
        /// </summary>
        private bool _IsCheckEndable;

        /// <summary>
        /// Cached signature thumbnail; null means it has not been built, or must be rebuilt after
        /// Signature changed.
        /// </summary>
        private ImageSource _SignatureThumbnail;

        /// <summary>
        /// Built lazily on the first read of PicturesList.
        /// </summary>
        private PictureListViewModel _PicturesList;

        private PdfListViewModel _PdfList;
        /// <summary>
        /// Pixel height for the PDF list, set to 180 per PDF by CreatePdfList and RefreshPdfList.
        /// </summary>
        private int _PdfListHeight;

        /// <summary>
        /// Combined renting and sublease items, filled by CreateEquipmentOut.
        /// </summary>
        private EquipmentOutListViewModel _EquipmentOutList;
        private EquipmentOutListViewModel _RentingEquipmentOutList;
        private EquipmentOutListViewModel _SubleaseEquipmentOutList;

        private OutItemsListViewModel _OutItemsList;

        /// <summary>
        /// Section switches read by GetOutItemsListViewModel. When a switch is false, its section
        /// is replaced by one placeholder item with IsFake set.
        /// </summary>
        public bool ShowEquItem { get; set; } = true;
        public bool ShowPartItem { get; set; } = true;
        public bool ShowComItem { get; set; } = true;

        /// <summary>
        /// Image name for the upload indicator. Null means not yet determined, so the ImgUploaded
        /// getter runs the Log queries again on each read until they succeed.
        /// </summary>
        private string _ImgUploaded;
        #endregion

        #region constructor

        /// <summary>
        /// Sets the translated title. IsPDFModified is already false, so its setter raises no
        /// change here.
        /// </summary>
        public CheckViewModel()
        {
            Title = Translator.Instance["IS_check"];
            IsPDFModified = false;
        }
        #endregion

        // Identification de l'objet
        [PrimaryKey]
        public Guid CheckViewModel_Guid
        {
            // Primary key of the local row, named by the GuidColumn attribute on the class.
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Input("IS_id", "mat_chk", "mchk_id")]
        public int ID
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Input("IS_title", "mat_chk", "mchk_titre")]
        public string CheckTitle
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// Returns a new, unloaded list on every read, with quick filtering on the Name column. The
        /// Checker attribute names this property in DataColumnList, so its selection list comes
        /// from here.
        /// </summary>
        public BaseListViewModel<CheckerViewModel> Checkers
        {
            get
            {
                BaseListViewModel<CheckerViewModel> lstCheckers = new BaseListViewModel<CheckerViewModel>();
                lstCheckers.QuickFilter.AddFields(new[] { "Name" }); //Exemple ajouter ici "Name" pour filtrer sur le colone "Name" du BaseListViewModel

                return lstCheckers;
            }
        }


        /// <summary>
        /// The chosen checker is displayed by its Name and stored as its GUID in mchk_ssal_guid.
        /// </summary>
        [Input("IS_checkby", "mat_chk", "mchk_ssal_guid", ColumnNameDisplay = "Name", ColumnNameValue = "GUID", DataColumnList = "Checkers")]
        public CheckerViewModel Checker
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Input("Checker id", "mat_chk", "mchk_numsal")]
        public int CheckerID
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        /// <summary>
        /// Shown as a short date through the DateTimeFormatConverter, although the value also
        /// carries a time that ScheduledTimeDisplayed shows.
        /// </summary>
        [Input("IS_checkdate", "mat_chk", "mchk_datedem", converter: "DateTimeFormatConverter", format: "d")]
        public DateTime CheckDate
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        public string ScheduledTimeDisplayed
        {
            get
            {
                // 24-hour time of CheckDate; for example 14:05 gives "14:05" and 9:30 gives
                // "09:30".
                return CheckDate.ToString("HH:mm");
            }
        }

        public DateTime CheckDateForGrouping
        {
            get
            {
                // Time part set to midnight, so all checks on the same day share one grouping key.
                return CheckDate.Date;
            }
        }

        [Input("IS_meterread", "mat_chk", "mchk_compteur", converter: "ValueConverter", fieldName: "mchk_compteur")]
        public int? MeterRead
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Input("IS_comments", "mat_chk", "mchk_noteschk", showLabel: true)]
        public string Comments
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        [Input("IS_instructions", "mat_chk", "mchk_instruction")]
        public string Instructions
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        [Input("IS_equipmentcomment", "mat_chk", "mchk_notesmat", showLabel: true)]
        public string EquipementComments
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        /// <summary>
        /// Reference value displayed by Description and stored by Code in mchk_idconcl.
        /// ConclusionCode maps the same column as a raw string.
        /// </summary>
        [Input("IS_conclusion", "mat_chk", "mchk_idconcl", ColumnNameDisplay = "Description", ColumnNameValue = "Code", ReferenceType = "CKC")]
        public CheckingValueViewModel Conclusion
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        [Input(null, "mat_chk", "mchk_idconcl")]
        public string ConclusionCode
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        /// <summary>
        /// IDCheckOrigin and CheckOrigin both describe the origin check: one through the integer
        /// column, the other through the GUID column.
        /// </summary>
        [Input(null, "mat_chk", "mchk_idorigin")]
        public int? IDCheckOrigin
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Input("IS_mainpdf", "mat_chk", "mchk_f_guid")]
        public PdfViewModel MainPDF
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// Plain flag that is not mapped to a column; it raises a change only when the value
        /// actually differs.
        /// </summary>
        public bool IsPDFModified
        {
            get { return _IsPDFModified; }
            set
            {
                if (_IsPDFModified != value)
                {
                    _IsPDFModified = value;
                    RaisePropertyChanged(nameof(IsPDFModified));
                }
            }
        }

        [Input("IS_check", "mat_chk", "mchk_guidorigin")]
        public CheckViewModel CheckOrigin
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// Backed by a private field and not by GetInputValue, so the value is not stored in
        /// mat_chk.
        /// </summary>
        [Input("IS_backgroundreport")]
        public string BackgroundReport
        {
            get { return _BackgroundReport; }
            set
            {
                if (_BackgroundReport != value)
                {
                    _BackgroundReport = value;
                    RaisePropertyChanged(nameof(BackgroundReport));
                }
            }
        }

        public bool IsBackgroundReport
        {
            get { return _IsBackgroundReport; }
            set
            {
                if (_IsBackgroundReport != value)
                {
                    _IsBackgroundReport = value;
                    RaisePropertyChanged(nameof(IsBackgroundReport));
                }
            }
        }

        /// <summary>
        /// A main PDF with a modification date gives the green check image and IsBackgroundReport
        /// true. No main PDF, or a PDF without that date, gives the red image and false.
        /// </summary>
        public void RefreshBackgroundReport()
        {
            if (MainPDF?.ModificationDate != null)
            {
                BackgroundReport = "Checkmark_Green.png";
                IsBackgroundReport = true;
            }
            else
            {
                BackgroundReport = "Delete_Red.png";
                IsBackgroundReport = false;
            }
        }

        [Input("IS_signaturecustomername", "mat_chk", "mchk_signataire")]
        public string SignatoryName
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        [Input("IS_customerfeedbacks", "mat_chk", "mchk_notescli", showLabel: true)]
        public string CustomerComments
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        [Input("IS_tank_level", "mat_chk", "mchk_niveaures", ColumnNameDisplay = "Description", ColumnNameValue = "Code", ReferenceType = "CKN")]
        public CheckingValueViewModel TankLevel
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Input("IS_necessary_fuel_quantity", "mat_chk", "mchk_qtecarb", converter: "ValueConverter", fieldName: "mchk_qtecarb")]
        public decimal? NecessaryFuelQuantity
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// True only for the CheckIn type; IsStock is true only for StockCheck.
        /// </summary>
        public bool IsReturn { get { if (CheckType == (byte)eCheckType.CheckIn) return true; return false; } }
        public bool IsStock { get { if (CheckType == (byte)eCheckType.StockCheck) return true; return false; } }


        [Input("Check type", "mat_chk", "mchk_type")]
        public byte CheckType
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// Maps the stored byte to a translated label. Any value outside the four known check types
        /// gives an empty string.
        /// </summary>
        public string CheckTypeDisplay
        {
            get
            {
                switch (CheckType)
                {
                    case (byte)eCheckType.CheckOut:
                        return Translator.Instance["IS_checkout"];
                    case (byte)eCheckType.CheckIn:
                        return Translator.Instance["IS_checkin"];
                    case (byte)eCheckType.Expertise:
                        return Translator.Instance["IS_expertise"];
                    case (byte)eCheckType.StockCheck:
                        return Translator.Instance["IS_stock_check"];
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Hidden only for check-in checks; every other value, including unknown ones, is shown.
        /// </summary>
        public bool CheckTypeDisplayVisible
        {
            get
            {
                if (CheckType == (byte)eCheckType.CheckIn)
                    return false;
                return true;
            }
        }


        [Input("IS_starttime", "mat_chk", "mchk_debutrea")]
        public DateTime? StartDateTime
        {
            get { return GetInputValue(); }
            // After storing the value, raises changes for the three properties computed from it so
            // bound views re-read them. Re-reading IsCheckEndable also updates IsEditable.
            set {
                SetInputValue(value);
                RaisePropertyChanged(nameof(IsCheckStartable));
                RaisePropertyChanged(nameof(IsCheckEndable));
                RaisePropertyChanged(nameof(StartDateTimeDisplayed));
            }
        }

        /// <summary>
        /// Stored and followed by an explicit change notification for this same property.
        /// </summary>
        [Input(null, "mat_chk", "mchk_devicedaterecu")]
        public DateTime? ReceivedDate
        {
            get { return GetInputValue(); }
            set
            {
                SetInputValue(value);
                RaisePropertyChanged(nameof(ReceivedDate));
            }
        }

        public string StartDateTimeDisplayed
        {
            get
            {
                // default(DateTime) counts as unset, just like null, so an uninitialised value
                // shows as an empty string.
                if (StartDateTime == null || StartDateTime == default(DateTime))
                    return "";
                // Culture short date followed by a space and a 24-hour time.
                return StartDateTime?.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " HH:mm");
            }
        }


        [Input("IS_endtime", "mat_chk", "mchk_finrea")]
        public DateTime? EndDateTime
        {
            get { return GetInputValue(); }
            // Raises only IsCheckEndable. The three display properties below raise their own
            // changes when they are the ones used to set the value.
            set {
                SetInputValue(value);
                RaisePropertyChanged(nameof(IsCheckEndable));
            }
        }

        public string EndDateTimeDisplayed
        {
            get
            {
                if (EndDateTime == null || EndDateTime == default(DateTime))
                    return "";
                return EndDateTime?.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " HH:mm");
            }
            // Parses text with the same culture pattern the getter uses. Text that does not match
            // makes ParseExact throw FormatException, and the value is left unchanged.
            set
            {
                EndDateTime = DateTime.ParseExact(value, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " HH:mm", CultureInfo.CurrentCulture);
                RaisePropertyChanged(nameof(EndDateTime));
                RaisePropertyChanged(nameof(EndDateTimeDisplayed));
            }
        }

        public string EndDateDisplayed
        {
            get
            {
                if (EndDateTime == null || EndDateTime == default(DateTime))
                    return "";
                return EndDateTime?.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
            }
            // Replaces only the date part and keeps the hour, minute and second of the current
            // EndDateTime. EndDateTime must already hold a value, or .Value throws
            // InvalidOperationException.
            set
            {
                DateTime date = DateTime.ParseExact(value, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture);

                int _second = EndDateTime.Value.Second;
                int _minute = EndDateTime.Value.Minute;
                int _hour = EndDateTime.Value.Hour;

                int _day = date.Day;
                int _month = date.Month;
                int _year = date.Year;

                // For example, a current end time of 16:45:20 combined with a newly typed day
                // keeps 16:45:20 on that day.
                DateTime newValue = new DateTime(_year, _month, _day, _hour, _minute, _second);

                EndDateTime = newValue;
                RaisePropertyChanged(nameof(EndDateTime));

                RaisePropertyChanged(nameof(EndDateDisplayed));
            }
        }

        public string EndTimeDisplayed
        {
            get
            {
                if (EndDateTime == null || EndDateTime == default(DateTime))
                    return "";
                return EndDateTime?.ToString("HH:mm");
            }
            // Replaces only the time and keeps the current day, month and year, so EndDateTime
            // must already hold a value. Parsing "HH:mm" always gives zero seconds: typing "14:30"
            // over an end of 09:10:55 gives 14:30:00 on the same day.
            set
            {
                DateTime date = DateTime.ParseExact(value, "HH:mm", CultureInfo.CurrentCulture);

                int _second = date.Second;
                int _minute = date.Minute;
                int _hour = date.Hour;

                int _day = EndDateTime.Value.Day;
                int _month = EndDateTime.Value.Month;
                int _year = EndDateTime.Value.Year;

                DateTime newValue = new DateTime(_year, _month, _day, _hour, _minute, _second);

                EndDateTime = newValue;
                RaisePropertyChanged(nameof(EndDateTime));
                RaisePropertyChanged(nameof(EndTimeDisplayed));
            }
        }

        public bool IsCheckStartable
        {
            get
            {
                if (StartDateTime == null || StartDateTime == default(DateTime))
                    if ((EndDateTime == null || EndDateTime == default(DateTime)))
                        if (Status == (int)eCheckStatus.ToDo)
                            return true;
                return false;
            }
        }
        public bool IsCheckEndable
        {
            get
            {
                // Every condition must hold. If any one fails, control falls through to the branch
                // that turns editing off.
                if (!IsCheckStartable)
                    if (StartDateTime != null && StartDateTime != default(DateTime))
                        if (EndDateTime == null || EndDateTime == default(DateTime))
                            if (Status == (int)eCheckStatus.ToDo)
                            {
                                IsEditable = true;
                                RaisePropertyChanged(nameof(AllowSignature));
                                RaisePropertyChanged(nameof(SignatureIcon));

                                _IsCheckEndable = true;
                                return _IsCheckEndable;
                            }
                IsEditable = false;
                RaisePropertyChanged(nameof(AllowSignature));
                RaisePropertyChanged(nameof(SignatureIcon));

                _IsCheckEndable = false;
                return _IsCheckEndable;
            }
        }


        [Input("Status", "mat_chk", "mchk_pos")]
        public int Status
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        public string StatusDisplayed
        {
            get {
                if (Status == (int)eCheckStatus.ToDo)
                {
                    StatusColor = Color.FromHex("FF9632");
                    return Translator.Instance["IS_todo"];
                }
                else
                {
                    StatusColor = Color.Black;
                    return Translator.Instance["IS_done"];
                }
            }
        }

        public Color StatusColor
        {
            get => _StatusColor;
            set { if (_StatusColor != value) { _StatusColor = value; RaisePropertyChanged(nameof(StatusColor)); } }
        }


        [Input("Contract No", "mat_chk", "mchk_numct")]
        public int? ContractID
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Input("IS_contract", "mat_chk", "mchk_kent_guid")]
        public ContractViewModel Contract
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        /// <summary>
        /// Stores a new value only when it actually differs: null to bytes, bytes to null, or bytes
        /// whose content differs by SequenceEqual. Setting identical bytes again does nothing, so
        /// the thumbnail cache survives.
        /// </summary>
        [Input("IS_signature", "mat_chk", "mchk_signature")]
        public byte[] Signature
        {
            get { return GetInputValue(); }
            set {
                if ((Signature == null && value != null) || (Signature != null && value == null) || (Signature != null && value != null && !Signature.SequenceEqual(value)))
                {
                    SetInputValue(value);
                    // Clearing the cache makes the next read of SignatureThumbnail rebuild it from
                    // the new bytes.
                    _SignatureThumbnail = null;
                    RaisePropertyChanged(nameof(SignatureThumbnail));
                    RaisePropertyChanged(nameof(AllowSignature));
                    RaisePropertyChanged(nameof(SignatureIcon));
                    RaisePropertyChanged(nameof(SignatureColor));
                }
            }
        }

        [Input("IS_signature")]
        public ImageSource SignatureThumbnail
        {
            get {
                if (Signature != null)
                {
                    // The thumbnail is built once at 200 x 200 JPEG and cached. It is rebuilt
                    // when Signature changes, which clears the cache.
                    if (_SignatureThumbnail == null)
                    {
                        byte[] data = PlatformServices.Get<IDS_ImageService>().ResizeImage(Signature, 200, 200, ImageFormat.Jpeg);
                        // The factory creates a new MemoryStream over the same resized bytes each
                        // time the image source opens it.
                        _SignatureThumbnail = ImageSource.FromStream(() => new MemoryStream(data));
                        RaisePropertyChanged(nameof(SignatureThumbnail), true);
                    }
                }
                else
                    _SignatureThumbnail = null;
                // Without a signature, the cache is cleared and null is returned.
                return _SignatureThumbnail;
            }
        }

        public bool AllowSignature
        {
            // Uses the cached result of IsCheckEndable, so a signature is allowed only for a check
            // in progress where the customer is not marked absent.
            get { return _IsCheckEndable && !CustomerAbsent; }
        }

        public ImageSource SignatureIcon
        {
            get
            {
                // The string converts to a file image source; the icon appears only while the
                // check is editable, unsigned and the customer is present.
                if (IsEditable && Signature == null && !CustomerAbsent)
                    return "Sign_Up_Black.png";
                return null;
            }
        }

        public Color SignatureColor
        {
            get
            {
                // Red marks an editable check that still lacks a signature, even when the customer
                // is absent.
                if (IsEditable && Signature == null)
                    return Color.Red;
                return Color.Black;
            }
        }


        [Input("Branch", "mat_chk", "mchk_succ")]
        public string BranchID
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Input("IS_company", "mat_chk", "mchk_soc")]
        public string CompanyID
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// Created on first read, so a check whose pictures are never shown runs no picture query.
        /// </summary>
        public PictureListViewModel PicturesList
        {
            get
            {
                if (_PicturesList == null)
                {
                    _PicturesList = CreatePicturesList();
                }
                return _PicturesList;
            }
        }
        private PictureListViewModel CreatePicturesList()
        {
            // NbItemToLoad is set to 0 before the filter is applied; the same pattern is used for
            // the PDF and contract item lists below.
            PictureListViewModel pictureList = new PictureListViewModel(this) { NbItemToLoad = 0 };
            
            SearchFilterViewModel filter = new SearchFilterViewModel(typeof(PictureViewModel));
            // Selects only pictures whose CheckGuid equals this check's GUID.
            filter.CriteriumList["CheckGuid"].Value = GUID;

            pictureList.GetByFilter(filter);
            pictureList.ReadNextData();

            return pictureList;
        }

        /// <summary>
        /// Going through the PicturesList property creates the list first if needed. ResetOffset
        /// then makes ReadNextData read from the start again.
        /// </summary>
        public void RefreshPicturesList()
        {
            PicturesList.ResetOffset();
            PicturesList.ReadNextData();
        }

        public PdfListViewModel PdfList
        {
            get
            {
                return _PdfList;
            }
            set
            {
                if (_PdfList != value)
                {
                    _PdfList = value;
                    RaisePropertyChanged(nameof(PdfList));
                }
            }
        }

        public int PdfListHeight
        {
            get
            {
                return _PdfListHeight;
            }
            set
            {
                if (_PdfListHeight != value)
                {
                    _PdfListHeight = value;
                    RaisePropertyChanged(nameof(PdfListHeight));
                }
            }
        }

        public void CreatePdfList()
        {
            // The open check is the instance its documents find by its GUID.
            MainController.Instance.GetViewModelFromModel<CheckViewModel>(this);
            // The list is built fully before being assigned to PdfList, so bound views see a
            // single change.
            PdfListViewModel pdfList = new PdfListViewModel(this);
            pdfList.NbItemToLoad = 0;

            SearchFilterViewModel filter = new SearchFilterViewModel(typeof(PdfViewModel));
            filter.CriteriumList["CheckGuid"].Value = GUID;

            pdfList.GetByFilter(filter);
            pdfList.ReadNextData();

            PdfList = pdfList;
            // 180 pixels per PDF; for example, 3 PDFs give a height of 540.
            PdfListHeight = pdfList.TotalCount * 180;
        }

        /// <summary>
        /// Requires an earlier CreatePdfList call; otherwise PdfList is null and ResetOffset throws
        /// NullReferenceException.
        /// </summary>
        public void RefreshPdfList()
        {
            PdfList.ResetOffset();
            PdfList.ReadNextData();
            PdfListHeight = PdfList.TotalCount * 180;
        }

        [Input(null, "mat_chk", "mchk_datec")]
        public DateTime CreationDate
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        public EquipmentOutListViewModel EquipmentOutList
        {
            get
            {
                return _EquipmentOutList;
            }
            set
            {
                if (_EquipmentOutList != value)
                {
                    _EquipmentOutList = value;
                    RaisePropertyChanged(nameof(EquipmentOutList));
                }
            }
        }

        /// <summary>
        /// Merges the renting items and then the sublease items into one new list, in that order,
        /// and raises a single EquipmentOutList change.
        /// </summary>
        public void CreateEquipmentOut()
        {
            EquipmentOutListViewModel equipmentOutList = new EquipmentOutListViewModel(this);

            // Without a contract, CreateRentingEquipmentOut leaves RentingEquipmentOutList
            // unchanged, so the merge copies whatever that property already held, or nothing if it
            // is null.
            CreateRentingEquipmentOut();
            if (RentingEquipmentOutList != null) { 
                foreach (MouvementViewModel ent in RentingEquipmentOutList.Items)
                {
                    equipmentOutList.Items.Add(ent);
                }
            }

            CreateSubleaseEquipmentOut();
            if (SubleaseEquipmentOutList != null) { 
                foreach (MouvementViewModel ent in SubleaseEquipmentOutList.Items)
                {
                    equipmentOutList.Items.Add(ent);
                }
            }

            EquipmentOutList = equipmentOutList;
        }

        public EquipmentOutListViewModel RentingEquipmentOutList
        {
            get
            {
                return _RentingEquipmentOutList;
            }
            set
            {
                if (_RentingEquipmentOutList != value)
                {
                    _RentingEquipmentOutList = value;
                    RaisePropertyChanged(nameof(RentingEquipmentOutList));
                }
            }
        }

        /// <summary>
        /// Only with a contract does this replace RentingEquipmentOutList, holding contract
        /// movements whose EquipmentID is at least 1. Unlike the picture and PDF lists, no
        /// ReadNextData call follows GetByFilter.
        /// </summary>
        public void CreateRentingEquipmentOut()
        {
            EquipmentOutListViewModel equipmentOutList = new EquipmentOutListViewModel(this);
            if (Contract != null)
            {
                equipmentOutList.NbItemToLoad = 0;
                
                SearchFilterViewModel filter = new SearchFilterViewModel(typeof(MouvementViewModel));
                filter.CriteriumList["ContractGuid"].Value = Contract?.ContractViewModel_Guid;
                filter.CriteriumList["EquipmentID"].Value = 1; // Equipment renting
                // Turns the value 1 above into a lower bound rather than an exact match.
                filter.CriteriumList["EquipmentID"].Operator = eTypeOperator.GreaterThanEquals;

                equipmentOutList.GetByFilter(filter);

                RentingEquipmentOutList = equipmentOutList;
            }
        }

        public EquipmentOutListViewModel SubleaseEquipmentOutList
        {
            get
            {
                return _SubleaseEquipmentOutList;
            }
            set
            {
                if (_SubleaseEquipmentOutList != value)
                {
                    _SubleaseEquipmentOutList = value;
                    RaisePropertyChanged(nameof(SubleaseEquipmentOutList));
                }
            }
        }

        /// <summary>
        /// With a contract, keeps movements that have no EquipmentID but do have a SubleaseGuid.
        /// Without one, the existing SubleaseEquipmentOutList stays as it was.
        /// </summary>
        public void CreateSubleaseEquipmentOut()
        {
            EquipmentOutListViewModel equipmentOutList = new EquipmentOutListViewModel(this);
            if (Contract != null)
            {
                equipmentOutList.NbItemToLoad = 0;
                
                SearchFilterViewModel filter = new SearchFilterViewModel(typeof(MouvementViewModel));
                filter.CriteriumList["ContractGuid"].Value = Contract?.ContractViewModel_Guid;
                filter.CriteriumList["EquipmentID"].Operator = eTypeOperator.IsNull; // Sublease equipment
                // With IsNull and NotIsNull operators, no comparison Value is set on these
                // criteria.
                filter.CriteriumList["SubleaseGuid"].Operator = eTypeOperator.NotIsNull;

                equipmentOutList.GetByFilter(filter);

                SubleaseEquipmentOutList = equipmentOutList;
            }
        }

        public OutItemsListViewModel OutItemsList
        {
            get
            {
                return _OutItemsList;
            }
            set
            {
                if (_OutItemsList != value)
                {
                    _OutItemsList = value;
                    RaisePropertyChanged(nameof(OutItemsList));
                }
            }
        }

        /// <summary>
        /// Builds the combined list in a fixed order: equipment, then parts, then comments. When
        /// ShowEquItem is true, EquipmentOutList must already be built by CreateEquipmentOut.
        /// </summary>
        public void GetOutItemsListViewModel()
        {
            OutItemsListViewModel outItemsList = new OutItemsListViewModel();
            if (ShowEquItem)
            {
                foreach (MouvementViewModel outItem in EquipmentOutList.Items)
                {
                    outItemsList.Items.Add(outItem);
                }
            }
            else
            {
                // One placeholder keeps the hidden equipment section present in the list.
                outItemsList.Items.Add(new MouvementViewModel() { IsFake = true });
            }

            // For a sublease the parts section is left out entirely, without even a placeholder.
            // For example, with equipment hidden, two contract parts and comments hidden, the list
            // is: fake equipment, part, part, fake comment.
            if (!IsSublease)
            {
                if (ShowPartItem && !IsSublease)
                {
                    BaseListViewModel<PartOutItemViewModel> outItemList = new BaseListViewModel<PartOutItemViewModel>();
                    // Without a contract the parts section adds nothing, not even a placeholder.
                    if (Contract != null)
                    {
                        outItemList.NbItemToLoad = 0;

                        SearchFilterViewModel filter = new SearchFilterViewModel(typeof(PartOutItemViewModel));
                        filter.CriteriumList["ContractGuid"].Value = Contract?.ContractViewModel_Guid;

                        outItemList.GetByFilter(filter);
                        outItemList.ReadNextData();

                        foreach (PartOutItemViewModel outItem in outItemList.Items)
                        {
                            outItemsList.Items.Add(outItem);
                        }
                    }
                }
                else
                {
                    outItemsList.Items.Add(new PartOutItemViewModel() { IsFake = true });
                }
            }

            // The comment section follows the same pattern as parts: real items only with a
            // contract, and a placeholder only when the switch is off.
            if (ShowComItem)
            {
                BaseListViewModel<CommentOutItemViewModel> outItemList = new BaseListViewModel<CommentOutItemViewModel>();
                if (Contract != null)
                {
                    outItemList.NbItemToLoad = 0;

                    SearchFilterViewModel filter = new SearchFilterViewModel(typeof(CommentOutItemViewModel));
                    filter.CriteriumList["ContractGuid"].Value = Contract?.ContractViewModel_Guid;

                    outItemList.GetByFilter(filter);
                    outItemList.ReadNextData();

                    foreach (CommentOutItemViewModel outItem in outItemList.Items)
                    {
                        outItemsList.Items.Add(outItem);
                    }
                }
            }
            else
            {
                outItemsList.Items.Add(new CommentOutItemViewModel() { IsFake = true });
            }

            // Assigned last, so views receive one OutItemsList change after the whole list is
            // built.
            OutItemsList = outItemsList;
        }

        [Input("IS_custabsent", "mat_chk", "mchk_custabsent")]
        public bool CustomerAbsent
        {
            get { return GetInputValue(); }
            // The value is stored first. When it becomes true on a non-stock check, the customer
            // comment is set to the translated absent text and the signature is cleared. On a
            // stock check it is only stored. Setting it to false always clears CustomerComments,
            // whatever text it held.
            set
            {
                SetInputValue(value);
                if (value && !IsStock)
                {
                    CustomerComments = Translator.Instance["IS_custabsent"];
                    Signature = null;
                }
                else if (!value)
                {
                    CustomerComments = null;
                }
                // AllowSignature and SignatureIcon both depend on CustomerAbsent, so they are
                // refreshed in every branch.
                RaisePropertyChanged(nameof(AllowSignature));
                RaisePropertyChanged(nameof(SignatureIcon));
            }
        }

        /// <summary>
        /// "X" when the customer is absent and empty otherwise, for a tick-style text field.
        /// </summary>
        public string CustomerAbsentX
        {
            get
            {
                if (CustomerAbsent)
                    return "X";
                return string.Empty;
            }
        }

        /// <summary>
        /// Read-only mapping to the equipment GUID column; Equipment below is the property to use.
        /// </summary>
        [Input("IS_equipment", "mat_chk", "mchk_mmat_guid")]
        public EquipmentViewModel Equipment_
        {
            get { return GetInputValue(); }
        }

        /// <summary>
        /// A sublease takes priority: when Sublease is set it is returned, otherwise the mapped
        /// equipment is returned, which may be null.
        /// </summary>
        public IEquipmentViewModel Equipment
        {
            get
            {
                if (Sublease != null)
                    return Sublease;
                else
                    return Equipment_;
            }
        }

        [Input("IS_equipmentid", "mat_chk", "mchk_nummat")]
        public int EquipmentID
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Input("IS_sublease", "mat_chk", "mchk_ksou_guid")]
        public SubleaseViewModel Sublease
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// Mapped to a column of the same name, unlike the prefixed mat_chk columns.
        /// </summary>
        [Input(null, "mat_chk", "SynchroInProgress")]
        public bool SynchroInProgress
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Input("IS_counter2", "mat_chk", "mchk_cumcomp", converter: "ValueConverter", fieldName: "mchk_cumcomp")]
        public int? Counter2
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        public bool IsSublease
        {
            get { if (Sublease != null) return true; return false; }
        }

        /// <summary>
        /// The first read triggers RefreshUploadedStatus. If that leaves the value null, every
        /// later read queries again until the upload image is set.
        /// </summary>
        public string ImgUploaded
        {
            get
            {
                if (_ImgUploaded == null)
                    RefreshUploadedStatus();
                return _ImgUploaded;
            }
            set
            {
                if( _ImgUploaded != value)
                {
                    _ImgUploaded = value;
                    RaisePropertyChanged(nameof(ImgUploaded));
                }
            }
        }

        /// <summary>
        /// True only when the contract's delivery address has both a latitude and a longitude that
        /// are non-null and non-zero. A missing contract or address gives false.
        /// </summary>
        public bool IsLonLat
        {
            get { if (Contract?.DeliveryAddress?.Lat != null && Contract?.DeliveryAddress?.Lat != 0 && Contract?.DeliveryAddress?.Long != null && Contract?.DeliveryAddress?.Long != 0) return true; return false; }
        }


        /// <summary>
        /// Visibility comes from the field settings for mat_chk.mchk_cumcomp. A missing entry or an
        /// unset visible flag hides the counter.
        /// </summary>
        public bool IsCounter2Visible
        {
            get
            {
                var currentMobChp = DictionaryTableMobChp.Instance["mat_chk"]["mchk_cumcomp"];
                if (currentMobChp == null || !currentMobChp.mchp_visible.HasValue)
                    return false;
                else
                    return currentMobChp.mchp_visible.Value;
            }
        }


        /// <summary>
        /// DeviceDisplay reports the main display width in pixels. At 1080 or less the narrow
        /// widths apply, so a width of 1080 gives 95 and 1440 gives 100; the other columns follow
        /// the same rule.
        /// </summary>
        public GridLength CheckItemCellColumn1Width
        {
            get
            {
                if (DeviceDisplay.MainDisplayInfo.Width <= 1080)
                    return 95;
                else
                    return 100;
            }
        }
        public GridLength CheckItemCellColumn2Width
        {
            get
            {
                if (DeviceDisplay.MainDisplayInfo.Width <= 1080)
                    return 40;
                else
                    return 130;
            }
        }
        public GridLength CheckItemCellColumn4Width
        {
            get
            {
                if (DeviceDisplay.MainDisplayInfo.Width <= 1080)
                    return 70;
                else
                    return 150;
            }
        }
        public GridLength CheckItemCellColumn5Width
        {
            get
            {
                if (DeviceDisplay.MainDisplayInfo.Width <= 1080)
                    return 22;
                else
                    return 50;
            }
        }

        /// <summary>
        /// Sets the uploaded icon only for a Done check with an open database connection, and only
        /// when the log shows no pending rows for either the check or its files. Once set, the null
        /// check stops further queries.
        /// </summary>
        public void RefreshUploadedStatus()
        {
            // The first count looks for pending mat_chk log rows for this GUID. The second looks
            // for pending file rows whose DataAfter JSON contains "f_fk_guid": followed by this
            // GUID serialised as JSON, with % wildcards on both sides for LIKE.
            if (_ImgUploaded == null && Status == (int)eCheckStatus.Done && MainController.Instance.DBConnection != null)
                if (MainController.Instance.DBConnection.ExecuteScalar<int>("SELECT COUNT(*) FROM Log WHERE DataGuid = ? AND DataType = 'mat_chk' AND Uploaded = 0 ", GUID) == 0
                    && MainController.Instance.DBConnection.ExecuteScalar<int>("SELECT COUNT(*) FROM Log WHERE DataAfter LIKE ? AND DataType = 'file' AND Uploaded = 0 ", "%\"f_fk_guid\":" + NorsarixJsonConvert.SerializeObject(GUID)+"%") == 0)
                    ImgUploaded = "Upload_To_Cloud_Black.png";
        }
    }
}
