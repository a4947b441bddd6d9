/*
 * Wraps a stock equipment record (the StockEqu model) in bindable properties. Nearly every
 * property is tagged with an Input attribute that names a table and a column, such as "mat_mat"
 * with "mmat_numserie". Each of these properties reads and writes through the base class's
 * GetInputValue and SetInputValue, keyed by the property's own name. A few read-only properties
 * build list-cell text and a text colour from those values, or from the raw model field. Two child
 * list view models are built lazily from ID. The interface's ID is exposed as text.
 */
using System;
using Xamarin.Forms;
using zenteNix.Components;
using zenteNix.ModelGroups;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// The generic argument StockEqu is the type of Model, which IsOccasion reads directly.
    /// IEquipmentViewModel is implemented explicitly only for ID, at the end of the class.
    /// </summary>
    public class EquipmentViewModel : BaseViewModel<StockEqu>, IEquipmentViewModel {

        /// <summary>
        /// Caches for the lazily built child lists. Each stays null until its property is first
        /// read and is never reset afterwards, so each list stays tied to the ID value current at
        /// that first read.
        /// </summary>
        private LineCardListViewModel _LineCardListViewModel = null;
        private EquipmentNoteListViewModel _EquipmentNoteListViewModel = null;

        #region "****** PROPERTIES ******"

        /// <summary>
        /// Every attributed property uses this pattern: the getter and setter pass the property's
        /// name as a literal string key. All accessors here keep that string equal to the property
        /// name, so a renamed property needs its key string renamed too. ID also feeds the two
        /// child lists, ItemViewCellRow1Col1 and the interface's string ID.
        /// </summary>
        [Input("IS_equipment_number", null, null, null, null, null, null, "mat_mat", "mmat_nummat", false, null, false, null)]
        public int ID {
            get { return GetInputValue("ID"); }
            set { SetInputValue(value, "ID"); }
        }


        [Input("IS_serial_number", null, null, null, null, null, null, "mat_mat", "mmat_numserie", false, null, false, null)]
        public string SerialNumber {
            get { return GetInputValue("SerialNumber"); }
            set { SetInputValue(value, "SerialNumber"); }
        }

        /// <summary>
        /// The CheckingValueViewModel properties (Nature, Make, NewOccasion, StockStatus,
        /// AssignmentID) fill the seventh attribute argument with a short code. Plain string,
        /// number and date properties leave it null. Nature's Description is used by
        /// ItemViewCellRow0 when Nature is not null.
        /// </summary>
        [Input("IS_nature", null, null, null, null, null, "NAT", "mat_mat", "mmat_natmat", false, null, false, null)]
        public CheckingValueViewModel Nature {
            get { return GetInputValue("Nature"); }
            set { SetInputValue(value, "Nature"); }
        }

        [Input("IS_make", null, null, null, null, null, "MRQ", "mat_mat", "mmat_marqmat", false, null, false, null)]
        public CheckingValueViewModel Make
        {
            get { return GetInputValue("Make"); }
            set { SetInputValue(value, "Make"); }
        }

        [Input("IS_model", null, null, null, null, null, null, "mat_mat", "mmat_typmat", false, null, false, null)]
        public string Type {
            get { return GetInputValue("Type"); }
            set { SetInputValue(value, "Type"); }
        }

        [Input("IS_power", null, null, null, null, null, null, "mat_mat", "mmat_puis", false, null, false, null)]
        public short Power
        {
            get { return GetInputValue("Power"); }
            set { SetInputValue(value, "Power"); }
        }

        /// <summary>
        /// The attribute names column "mmat_nouo", the same model field that IsOccasion reads
        /// directly from Model rather than through this property.
        /// </summary>
        [Input("IS_new_used", null, null, null, null, null, "N/O", "mat_mat", "mmat_nouo", false, null, false, null)]
        public CheckingValueViewModel NewOccasion { 
            get { return GetInputValue("NewOccasion"); }
            set { SetInputValue(value, "NewOccasion"); }
        }

        /// <summary>
        /// True only when Model.mmat_nouo equals "O" under C#'s ordinal, case-sensitive string
        /// comparison. Null, empty, lowercase "o" or any other value give false. The value comes
        /// from the model field, not from NewOccasion, so the two can differ if the stored
        /// NewOccasion value does not match the field. The property is read-only.
        /// </summary>
        public bool IsOccasion
        {

            get {
                return this.Model.mmat_nouo == "O" ? true: false;
            }
        }

        /// <summary>
        /// Returns orange (hex FF6600) only when IsOccasion is true and green in every other case,
        /// so a null or unrecognised model value also shows green. A new Color is built from the
        /// hex string on each read.
        /// </summary>
        public Color StockEquTextColor { get {
                if (IsOccasion)
                    return Color.FromHex("#FF6600");
                else
                    return Color.Green;
            }}

        [Input("IS_stock_status", null, null, null, null, null, "ETA", "mat_mat", "mmat_etstock", false, null, false, null)]
        public CheckingValueViewModel StockStatus
        {
            get { return GetInputValue("StockStatus"); }
            set { SetInputValue(value, "StockStatus"); }
        }

        [Input(null, null, null, null, null, null, null, "mat_mat", "mmat_desi", false, null, false, null)]
        public string Description
        {
            get { return GetInputValue("Description"); }
            set { SetInputValue(value, "Description"); }
        }

        [Input(null, null, null, null, null, null, null, "mat_mat", "mmat_comment1", false, null, false, null)]
        public string CommentLine1
        {
            get { return GetInputValue("CommentLine1"); }
            set { SetInputValue(value, "CommentLine1"); }
        }

        [Input(null, null, null, null, null, null, null, "mat_mat", "mmat_comment2", false, null, false, null)]
        public string CommentLine2
        {
            get { return GetInputValue("CommentLine2"); }
            set { SetInputValue(value, "CommentLine2"); }
        }

        [Input(null, null, null, null, null, null, null, "mat_mat", "mmat_comment3", false, null, false, null)]
        public string CommentLine3
        {
            get { return GetInputValue("CommentLine3"); }
            set { SetInputValue(value, "CommentLine3"); }
        }

        /// <summary>
        /// The attribute names DateTimeFormatConverter with format "d". ItemViewCellRow1Col1
        /// formats this same value with "d" as well. Because the type is non-nullable, an unset
        /// value reads as whatever the base storage returns for it.
        /// </summary>
        [Input("IS_commissioning", null, "DateTimeFormatConverter", "d", null, null, null, "mat_mat", "mmat_datemser", false, null, false, null)]
        public DateTime FirstUseDate {
            get { return GetInputValue("FirstUseDate"); }
            set { SetInputValue(value, "FirstUseDate"); }
        }

        [Input("IS_counter1", null, null, null, null, null, null, "mat_mat", "mmat_compteur", false, null, false, null)]
        public int Counter
        {
            get { return GetInputValue("Counter"); }
            set { SetInputValue(value, "Counter"); }
        }

        [Input("IS_counter2", null, null, null, null, null, null, "mat_mat", "mmat_cumcomp", false, null, false, null)]
        public int CumulCounter
        {
            get { return GetInputValue("CumulCounter"); }
            set { SetInputValue(value, "CumulCounter"); }
        }

        [Input(null, null, null, null, null, null, null, "mat_mat", "mmat_succ", false, null, false, null)]
        public string BranchID
        {
            get { return GetInputValue("BranchID"); }
            set { SetInputValue(value, "BranchID"); }
        }

        [Input(null, null, null, null, null, null, null, "mat_mat", "mmat_soc", false, null, false, null)]
        public string CompanyID
        {
            get { return GetInputValue("CompanyID"); }
            set { SetInputValue(value, "CompanyID"); }
        }

        [Input("IS_ref", null, null, null, null, null, null, "mat_mat", "mmat_reffou", false, null, false, null)]
        public string SupplierReference
        {
            get { return GetInputValue("SupplierReference"); }
            set { SetInputValue(value, "SupplierReference"); }
        }

        [Input("IS_endofwarranty", null, "DateTimeFormatConverter", "d", null, null, null, "mat_mat", "mmat_datefgar", false, null, false, null)]
        public DateTime EndManufacturerWarrantyDate
        {
            get { return GetInputValue("EndManufacturerWarrantyDate"); }
            set { SetInputValue(value, "EndManufacturerWarrantyDate"); }
        }

        [Input("IS_entry_date", null, "DateTimeFormatConverter", "d", null, null, null, "mat_mat", "mmat_datentr", false, null, false, null)]
        public DateTime EntryDate
        {
            get { return GetInputValue("EntryDate"); }
            set { SetInputValue(value, "EntryDate"); }
        }

        [Input("IS_deposit", null, null, null, null, null, null, "mat_mat", "mcrm_nomdepot", false, null, false, null)]
        public string Deposit
        {
            get { return GetInputValue("Deposit"); }
            set { SetInputValue(value, "Deposit"); }
        }

        [Input("IS_registration_number", null, null, null, null, null, null, "mat_mat", "mmat_recalph", false, null, false, null)]
        public string PlateNumber
        {
            get { return GetInputValue("PlateNumber"); }
            set { SetInputValue(value, "PlateNumber"); }
        }

        [Input("IS_assignement", null, null, null, null, null, "AFF", "mat_mat", "mmat_affect", false, null, false, null)]
        public CheckingValueViewModel AssignmentID
        {
            get { return GetInputValue("AssignmentID"); }
            set { SetInputValue(value, "AssignmentID"); }
        }

        [Input("IS_tva_code", null, null, null, null, null, null, "mat_mat", "mmat_tva", false, null, false, null)]
        public string TvaID
        {
            get { return GetInputValue("TvaID"); }
            set { SetInputValue(value, "TvaID"); }
        }

        [Input(null, null, null, null, null, null, null, "mat_mat", "mmat_numver", false, null, false, null)]
        public short Version
        {
            get { return GetInputValue("Version"); }
            set { SetInputValue(value, "Version"); }
        }

        /// <summary>
        /// Builds the first line of a list cell from Nature, Make and Type, each description
        /// followed by a space. Null Nature or Make is skipped. For example, Nature "A", Make null
        /// and Type "X" give "A X", and both null with Type "X" give "X". Concatenating a null Type
        /// adds nothing.
        /// </summary>
        public string ItemViewCellRow0
        {
            get
            {
                string Col0 = string.Empty;
                if (this.Nature != null) { Col0 = this.Nature.Description + " "; }
                if (this.Make != null) { Col0 += this.Make.Description + " "; }
                Col0 += this.Type;

                return Col0;
            }
        }
        /// <summary>
        /// Returns NewOccasion.Description, or an empty string when NewOccasion is null. A null
        /// Description on a non-null NewOccasion makes this return null, which ItemViewCellRow1Col1
        /// treats the same as empty.
        /// </summary>
        public string ItemViewCellRow1Col0
        {
            get
            {
                string Col0 = string.Empty;
                if (this.NewOccasion != null) { Col0 = this.NewOccasion.Description; }
                return Col0;
            }
        }
        /// <summary>
        /// Continues the second cell line after ItemViewCellRow1Col0. A " - " prefix is added only
        /// when that column is non-empty, so the two columns read as one joined line. For example,
        /// with Col0 "X" and ID 42 the result is " - 42 - " followed by FirstUseDate in the current
        /// culture's short date pattern. With an empty Col0 it starts directly at "42".
        /// </summary>
        public string ItemViewCellRow1Col1
        {
            get
            {
                string Col1 = string.Empty;
                if (!string.IsNullOrEmpty(this.ItemViewCellRow1Col0)) { Col1 += " - "; }
                Col1 += this.ID.ToString() + " - " + this.FirstUseDate.ToString("d");
                return Col1;
            }
        }

        /// <summary>
        /// Branch and Company are the only properties whose attribute fills the fifth and sixth
        /// arguments, with "Name" and "GUID". Their columns are the "_guid" ones, distinct from the
        /// plain BranchID and CompanyID columns above.
        /// </summary>
        [Input("IS_branch", null, null, null, "Name", "GUID", null, "mat_mat", "mmat_asucc_guid", false, null, false, null)]
        public BranchViewModel Branch
        {
            get { return GetInputValue("Branch"); }
            set { SetInputValue(value, "Branch"); }
        }

        /// <summary>
        /// Created on first read with the current ID and then reused. Reading it before ID is set
        /// binds the list to whatever ID held then, and later ID changes do not rebuild it.
        /// </summary>
        public LineCardListViewModel LineCardListViewModel {
            get {
                if (this._LineCardListViewModel == null)
                {
                    this._LineCardListViewModel = new LineCardListViewModel(this.ID);
                }
                return this._LineCardListViewModel;
            }
        }

        [Input("IS_company", null, null, null, "Name", "GUID", null, "mat_mat", "mmat_asoc_guid", false, null, false, null)]
        public CompanyViewModel Company
        {
            get { return GetInputValue("Company"); }
            set { SetInputValue(value, "Company"); }
        }

        /// <summary>
        /// Follows the same lazy rule as LineCardListViewModel: the first read fixes the ID passed
        /// to EquipmentNoteListViewModel, and later reads return that same instance.
        /// </summary>
        public EquipmentNoteListViewModel EquipmentNotes {
            get {
                if (this._EquipmentNoteListViewModel == null)
                {
                    this._EquipmentNoteListViewModel = new EquipmentNoteListViewModel(this.ID);
                }
                return this._EquipmentNoteListViewModel;
            }
        }

        #endregion

        /// <summary>
        /// Does nothing beyond the base constructor. The child lists stay null until read, and
        /// every input value starts at whatever the base storage returns before a set.
        /// </summary>
        public EquipmentViewModel() : base() { }

        #region FVN framework

        /// <summary>
        /// Every property in this region names table "mat_fvn" except FleetID, which names
        /// "mat_mat". The dates here are DateTime? rather than DateTime, so they can hold null
        /// where the dates above cannot. Their attributes still name DateTimeFormatConverter with
        /// "d".
        /// </summary>
        [Input(null, null, null, null, null, null, null, "mat_mat", "mmat_numparc", false, null, false, null)]
        public string FleetID { get { return GetInputValue("FleetID"); } set { SetInputValue(value, "FleetID"); } }
        [Input(null, null, "DateTimeFormatConverter", "d", null, null, null, "mat_fvn", "mfvn_datemin", false, null, false, null)]
        public DateTime? Datemin { get { return GetInputValue("Datemin"); } set { SetInputValue(value, "Datemin"); } }
        [Input(null, null, "DateTimeFormatConverter", "d", null, null, null, "mat_fvn", "mfvn_datectr", false, null, false, null)]
        public DateTime? Datectr { get { return GetInputValue("Datectr"); } set { SetInputValue(value, "Datectr"); } }
        [Input(null, null, null, null, null, null, null, "mat_fvn", "mfvn_nogar", false, null, false, null)]
        public string Nogar { get { return GetInputValue("Nogar"); } set { SetInputValue(value, "Nogar"); } }
        [Input(null, null, "DateTimeFormatConverter", "d", null, null, null, "mat_fvn", "mfvn_dategar", false, null, false, null)]
        public DateTime? Dategar { get { return GetInputValue("Dategar"); } set { SetInputValue(value, "Dategar"); } }
        [Input(null, null, "DateTimeFormatConverter", "d", null, null, null, "mat_fvn", "mfvn_datexgar", false, null, false, null)]
        public DateTime? Datexgar { get { return GetInputValue("Datexgar"); } set { SetInputValue(value, "Datexgar"); } }
        [Input(null, null, null, null, null, null, null, "mat_fvn", "mfvn_nocer", false, null, false, null)]
        public string Nocer { get { return GetInputValue("Nocer"); } set { SetInputValue(value, "Nocer"); } }
        [Input(null, null, "DateTimeFormatConverter", "d", null, null, null, "mat_fvn", "mfvn_datexcer", false, null, false, null)]
        public DateTime? Datexcer { get { return GetInputValue("Datexcer"); } set { SetInputValue(value, "Datexcer"); } }
        [Input(null, null, null, null, null, null, null, "mat_fvn", "mfvn_noaccm", false, null, false, null)]
        public string Noaccm { get { return GetInputValue("Noaccm"); } set { SetInputValue(value, "Noaccm"); } }
        [Input(null, null, "DateTimeFormatConverter", "d", null, null, null, "mat_fvn", "mfvn_dateaccm", false, null, false, null)]
        public DateTime? Dateaccm { get { return GetInputValue("Dateaccm"); } set { SetInputValue(value, "Dateaccm"); } }
        [Input(null, null, null, null, null, null, null, "mat_fvn", "mfvn_cdcamp", false, null, false, null)]
        public string Cdcamp { get { return GetInputValue("Cdcamp"); } set { SetInputValue(value, "Cdcamp"); } }
        [Input(null, null, null, null, null, null, null, "mat_fvn", "mfvn_codegar", false, null, false, null)]
        public string Codegar { get { return GetInputValue("Codegar"); } set { SetInputValue(value, "Codegar"); } }
        [Input(null, null, null, null, null, null, null, "mat_fvn", "mfvn_nocarte", false, null, false, null)]
        public string Nocarte { get { return GetInputValue("Nocarte"); } set { SetInputValue(value, "Nocarte"); } }
        [Input(null, null, null, null, null, null, null, "mat_fvn", "mfvn_typecarte", false, null, false, null)]
        public string Typecarte { get { return GetInputValue("Typecarte"); } set { SetInputValue(value, "Typecarte"); } }
        [Input(null, null, "DateTimeFormatConverter", "d", null, null, null, "mat_fvn", "mfvn_dateexp", false, null, false, null)]
        public DateTime? Dateexp { get { return GetInputValue("Dateexp"); } set { SetInputValue(value, "Dateexp"); } }
        [Input(null, null, null, null, null, null, null, "mat_fvn", "mfvn_modele", false, null, false, null)]
        public string Modele { get { return GetInputValue("Modele"); } set { SetInputValue(value, "Modele"); } }

        #endregion

        /// <summary>
        /// Explicit implementation: callers holding an IEquipmentViewModel get ID as text through
        /// int.ToString, which uses the current culture, while callers holding this class get the
        /// int. A default ID of 0 reads as "0" here, not as null or empty.
        /// </summary>
        string IEquipmentViewModel.ID
        {
            get {
                return this.ID.ToString();
            }
        }
    }
}
