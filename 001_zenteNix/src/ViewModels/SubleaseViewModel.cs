using Xamarin.Forms;
using zenteNix.Components;
using zenteNix.Models;
using System;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// Screen data for a subleased item, mapped field by field onto the kcd_sou table through the
    /// Input attributes. It also fills the shared equipment interface, with fixed or empty values
    /// where the table has no matching column.
    /// </summary>
    [GuidColumn(nameof(SubleaseViewModel.SubleaseViewModel_Guid))]
    public class SubleaseViewModel : BaseViewModel<kcd_sou>, IEquipmentViewModel
    {
        #region Properties
        /// <summary>
        /// Internal Identifier.
        /// </summary>
        [SQLite.Net.Attributes.PrimaryKey]
        [Input(null, null, null, null, null, null, null, "kcd_sou", "ksou_guid", false, null, false, null)]
        public Guid SubleaseViewModel_Guid { get => GetInputValue(nameof(SubleaseViewModel_Guid)); set => SetInputValue(value); }

        /// <summary>
        /// Identification matériel
        /// </summary>
        [Input(null, null, null, null, null, null, null, "kcd_sou", "ksou_identite", false, null, false, null)]
        public string Identity { get => GetInputValue(nameof(Identity)); set => SetInputValue(value); }

        /// <summary>
        /// Nature
        /// </summary>
        [Input("IS_nature", null, null, null, null, null, "NAT", "kcd_sou", "ksou_natmat", false, null, false, null)]
        public CheckingValueViewModel Nature { get => GetInputValue(nameof(Nature)); set => SetInputValue(value); }

        /// <summary>
        /// Marque matériel
        /// </summary>
        [Input("IS_make", null, null, null, null, null, "MRQ", "kcd_sou", "ksou_marqmat", false, null, false, null)]
        public CheckingValueViewModel Make { get => GetInputValue(nameof(Make)); set => SetInputValue(value); }

        /// <summary>
        /// Compteur établissement
        /// </summary>
        [Input(null, null, null, null, null, null, null, "kcd_sou", "ksou_nolign", false, null, false, null)]
        public int LineNumber { get => GetInputValue(nameof(LineNumber)); set => SetInputValue(value); }

        /// <summary>
        /// Type matériel
        /// </summary>
        [Input(null, null, null, null, null, null, null, "kcd_sou", "ksou_typmat", false, null, false, null)]
        public string Type { get => GetInputValue(nameof(Type)); set => SetInputValue(value); }

        /// <summary>
        /// Situation
        /// </summary>
        [Input(null, null, null, null, null, null, null, "kcd_sou", "ksou_numct", false, null, false, null)]
        public int NumCt { get => GetInputValue(nameof(NumCt)); set => SetInputValue(value); }

        /// <summary>
        /// Code ligne colis
        /// </summary>
        [Input(null, null, null, null, null, null, null, "kcd_sou", "ksou_soc", false, null, false, null)]
        public string Soc { get => GetInputValue(nameof(Soc)); set => SetInputValue(value); }

        /// <summary>
        /// Succursale
        /// </summary>
        [Input(null, null, null, null, null, null, null, "kcd_sou", "ksou_succ", false, null, false, null)]
        public string Succ { get => GetInputValue(nameof(Succ)); set => SetInputValue(value); }

        /// <summary>
        /// Contrat
        /// </summary>
        [Input(null, null, null, null, null, null, null, "kcd_sou", "ksou_kent_guid", false, null, false, null)]
        public ContractViewModel Contract { get => GetInputValue(nameof(Contract)); set => SetInputValue(value); }

        /// <summary>
        /// Article
        /// </summary>
        [Input(null, null, null, null, null, null, null, "kcd_sou", "ksou_kart_guid", false, null, false, null)]
        public PartOutItemViewModel Part { get => GetInputValue(nameof(Part)); set => SetInputValue(value); }
        #endregion

        #region Access Only Property
        /// <summary>
        /// The part's description, or null while no part is set on the sublease.
        /// </summary>
        public string Description { get => Part?.Desi; }
        public string PlateNumber { get => Identity; }
        /// <summary>
        /// Sublease records carry no serial number or fleet ID, so these members of the equipment
        /// interface always return null.
        /// </summary>
        public string SerialNumber => null;
        public string FleetID => null;
        /// <summary>
        /// The interface ID, the plate number and the identity field all return the same value, so
        /// changing Identity changes all three.
        /// </summary>
        public string ID => Identity;
        /// <summary>
        /// A new empty list is built on every read, so anything added to it is never kept between
        /// reads.
        /// </summary>
        public LineCardListViewModel LineCardListViewModel { get => new LineCardListViewModel(0); }
        public EquipmentNoteListViewModel EquipmentNotes { get => new EquipmentNoteListViewModel(0); }
        /// <summary>
        /// The setters below pass the value to SetInputValue, but each getter returns a fixed
        /// value, so a value written here is never read back through the property.
        /// </summary>
        public DateTime FirstUseDate { get => default(DateTime); set => SetInputValue(value); }
        public short Power { get => 0; set => SetInputValue(value); }

        /// <summary>
        /// Every read returns a new empty CheckingValueViewModel rather than a stored instance.
        /// </summary>
        public CheckingValueViewModel NewOccasion
        {
            get => new CheckingValueViewModel();
            set => SetInputValue(value);
        }

        /// <summary>
        /// A sublease is always reported as second-hand equipment, whatever value is assigned.
        /// </summary>
        public bool IsOccasion { get => true; set => SetInputValue(value); }
        public Color StockEquTextColor { get => Color.Black; set => SetInputValue(value); }

        public CheckingValueViewModel StockStatus { get => new CheckingValueViewModel(); set => SetInputValue(value); }

        public string CommentLine1 { get => null; set => SetInputValue(value); }
        public string CommentLine2 { get => null; set => SetInputValue(value); }
        public string CommentLine3 { get => null; set => SetInputValue(value); }

        public int Counter { get => 0; set => SetInputValue(value); }

        public int CumulCounter { get => 0; set => SetInputValue(value); }

        public string BranchID { get => null; set => SetInputValue(value); }

        public string CompanyID { get => null; set => SetInputValue(value); }

        public string SupplierReference { get => null; set => SetInputValue(value); }

        public DateTime EndManufacturerWarrantyDate { get => default(DateTime); set => SetInputValue(value); }

        public DateTime EntryDate { get => default(DateTime); set => SetInputValue(value); }

        public string Deposit { get => null; set => SetInputValue(value); }

        public CheckingValueViewModel AssignmentID { get => new CheckingValueViewModel(); set => SetInputValue(value); }

        public string TvaID { get => null; set => SetInputValue(value); }

        public short Version { get => 0; set => SetInputValue(value); }

        /// <summary>
        /// Label central information
        /// </summary>
        public string ItemViewCellRow0 { get => null; set => SetInputValue(value); }

        /// <summary>
        /// Label bottom left information
        /// </summary>
        public string ItemViewCellRow1Col0 { get => null; set => SetInputValue(value); }

        /// <summary>
        /// Label bottom right information
        /// </summary>
        public string ItemViewCellRow1Col1 { get => null; set => SetInputValue(value); }

        /// <summary>
        /// Branch and Company return a new empty view model on each read; the ID strings above stay
        /// null.
        /// </summary>
        public BranchViewModel Branch { get => new BranchViewModel(); set => SetInputValue(value); }

        public CompanyViewModel Company { get => new CompanyViewModel(); set => SetInputValue(value); }

        //corbeille
        /// <summary>
        /// Date minimun pour sortir le matériel en action ou subvention.
        /// </summary>
        public DateTime? Datemin { get => null; set { } }
        /// <summary>
        /// Date de contrôle du matériel
        /// </summary>
        public DateTime? Datectr { get => null; set { } }
        /// <summary>
        /// Numéro de garantie
        /// </summary>
        public string Nogar { get => null; set { } }

        /// <summary>
        /// Date fin garantie
        /// </summary>
        public DateTime? Dategar { get => null; set { } }
        /// <summary>
        /// Date fin réception de garantie
        /// </summary>
        public DateTime? Datexgar { get => null; set { } }
        /// <summary>
        /// Numéro bordereau colis
        /// </summary>
        public string Nocer { get => null; set { } }
        /// <summary>
        /// Date fin réception colis
        /// </summary>
        public DateTime? Datexcer { get => null; set { } }
        /// <summary>
        /// Numéro dossier d'accompagnement.
        /// </summary>
        public string Noaccm { get => null; set { } }
        /// <summary>
        /// Date fin réception dossier d'accompagnement.
        /// </summary>
        public DateTime? Dateaccm { get => null; set { } }
        /// <summary>
        /// Code campagne de rappel.
        /// </summary>
        public string Cdcamp { get => null; set { } }
        /// <summary>
        /// Code garantie.
        /// </summary>
        public string Codegar { get => null; set { } }
        /// <summary>
        /// Numéro carte d'accrochage électronique.
        /// </summary>
        public string Nocarte { get => null; set { } }
        /// <summary>
        /// Type carte d'accrochage électronique.
        /// </summary>
        public string Typecarte { get => null; set { } }
        /// <summary>
        /// Date d'expiration carte d'accrochage électronique.
        /// </summary>
        public DateTime? Dateexp { get => null; set { } }
        /// <summary>
        /// Modèle
        /// </summary>
        public string Modele { get => null; set { } }
        #endregion
    }
}
