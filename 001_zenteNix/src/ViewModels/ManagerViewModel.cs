/*
 * ManagerViewModel maps one cli_res record onto bindable properties: each settable property names
 * the cli_res field it belongs to in its Input attribute, and its getter and setter pass the
 * property's own name to GetInputValue and SetInputValue so that the base class holds the value.
 * Some properties also carry an inputSel key and others do not. The read-only ManagerNameFirstName
 * and ZipCodeTown properties rebuild their text from the stored values on every read rather than
 * caching it. ToString and ToDebug both return the combined name, so lists and debug output show
 * the same text.
 */
using zenteNix.Components;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    public class ManagerViewModel : BaseViewModel<cli_res>
    {
        /// <summary>
        /// The key passed to the base class is nameof(ManagerID), so renaming the property changes
        /// the key that GetInputValue and SetInputValue use.
        /// </summary>
        [Input(model: "cli_res", field: "cres_numresp")]
        public int ManagerID
        {
            get
            {
                return GetInputValue(nameof(ManagerID));
            }
            set
            {
                SetInputValue(value, nameof(ManagerID));
            }
        }

        [Input(model: "cli_res", field: "cres_numcli")]
        public int AccountNumber
        {
            get
            {
                return GetInputValue(nameof(AccountNumber));
            }
            set
            {
                SetInputValue(value, nameof(AccountNumber));
            }
        }

        /// <summary>
        /// Computed on each read and never stored. Name "A" and first name "B" give "A B". An empty
        /// first name still leaves the trailing space, as in "A ".
        /// </summary>
        public string ManagerNameFirstName
        {
            get
            {
                // Nothing is trimmed, and the single space separator is added whether or not
                // either part is empty.
                return ManagerName + " " +  ManagerFirstName;
            }
        }

        [Input(model: "cli_res", field: "cres_nomresp", inputSel: "IS_name")]
        public string ManagerName
        {
            get
            {
                return GetInputValue(nameof(ManagerName));
            }
            set
            {
                SetInputValue(value, nameof(ManagerName));
            }
        }

        [Input(model: "cli_res", field: "cres_prenom", inputSel: "IS_first_name")]
        public string ManagerFirstName
        {
            get
            {
                return GetInputValue(nameof(ManagerFirstName));
            }
            set
            {
                SetInputValue(value, nameof(ManagerFirstName));
            }
        }

        [Input(model: "cli_res", field: "cres_tel", inputSel: "IS_phone")]
        public string LandLinePhone
        {
            get
            {
                return GetInputValue(nameof(LandLinePhone));
            }
            set
            {
                SetInputValue(value, nameof(LandLinePhone));
            }
        }

        [Input(model: "cli_res", field: "cres_telvoit", inputSel: "IS_mobile")]
        public string MobilePhone
        {
            get
            {
                return GetInputValue(nameof(MobilePhone));
            }
            set
            {
                SetInputValue(value, nameof(MobilePhone));
            }
        }

        [Input(model: "cli_res", field: "cres_teldom", inputSel: "IS_home")]
        public string HomePhone
        {
            get
            {
                return GetInputValue(nameof(HomePhone));
            }
            set
            {
                SetInputValue(value, nameof(HomePhone));
            }
        }

        [Input(model: "cli_res", field: "cres_fax", inputSel: "IS_fax")]
        public string Fax
        {
            get
            {
                return GetInputValue(nameof(Fax));
            }
            set
            {
                SetInputValue(value, nameof(Fax));
            }
        }

        [Input(model: "cli_res", field: "cres_titre", inputSel: "IS_title")]
        public string ManagerTitle
        {
            get
            {
                return GetInputValue(nameof(ManagerTitle));
            }
            set
            {
                SetInputValue(value, nameof(ManagerTitle));
            }
        }

        [Input(model: "cli_res", field: "cres_adrem", inputSel: "IS_email")]
        public string Email
        {
            get
            {
                return GetInputValue(nameof(Email));
            }
            set
            {
                SetInputValue(value, nameof(Email));
            }
        }

        [Input(model: "cli_res", field: "cres_notes", inputSel: "IS_notes")]
        public string Notes
        {
            get
            {
                return GetInputValue(nameof(Notes));
            }
            set
            {
                SetInputValue(value, nameof(Notes));
            }
        }

        [Input(model: "cli_res", field: "cres_adr1", inputSel: "IS_address")]
        public string Address
        {
            get
            {
                return GetInputValue(nameof(Address));
            }
            set
            {
                SetInputValue(value, nameof(Address));
            }
        }

        /// <summary>
        /// Unlike Address, this field and Address3 have no inputSel key in their attribute.
        /// </summary>
        [Input(model: "cli_res", field: "cres_adr2")]
        public string Address2
        {
            get
            {
                return GetInputValue(nameof(Address2));
            }
            set
            {
                SetInputValue(value, nameof(Address2));
            }
        }

        [Input(model: "cli_res", field: "cres_nomcom")]
        public string Address3
        {
            get
            {
                return GetInputValue(nameof(Address3));
            }
            set
            {
                SetInputValue(value, nameof(Address3));
            }
        }

        [Input(model: "cli_res", field: "cres_ptt", inputSel: "IS_zipcode")]
        public string ZipCode
        {
            get
            {
                return GetInputValue(nameof(ZipCode));
            }
            set
            {
                SetInputValue(value, nameof(ZipCode));
            }
        }

        /// <summary>
        /// Longitude and Latitude are the only double-typed fields here. They go through the same
        /// GetInputValue and SetInputValue calls as the string and int fields.
        /// </summary>
        [Input(model: "cli_res", field: "cres_longitude")]
        public double Longitude
        {
            get
            {
                return GetInputValue(nameof(Longitude));
            }
            set
            {
                SetInputValue(value, nameof(Longitude));
            }
        }

        [Input(model: "cli_res", field: "cres_latitude")]
        public double Latitude
        {
            get
            {
                return GetInputValue(nameof(Latitude));
            }
            set
            {
                SetInputValue(value, nameof(Latitude));
            }
        }

        [Input(model: "cli_res", field: "cres_bureauptt", inputSel: "IS_town")]
        public string CityName
        {
            get
            {
                return GetInputValue(nameof(CityName));
            }
            set
            {
                SetInputValue(value, nameof(CityName));
            }
        }

        /// <summary>
        /// Built the same way as ManagerNameFirstName. Zip code "75001" with city "X" gives "75001
        /// X", and an empty city gives "75001 ".
        /// </summary>
        public string ZipCodeTown
        {
            get
            {
                return ZipCode + " " + CityName ;
            }
        }

        /// <summary>
        /// Returning the combined name lets any control that falls back on ToString show the
        /// manager by name.
        /// </summary>
        public override string ToString()
        {
            return ManagerNameFirstName;
        }

        /// <summary>
        /// Debug output gives the same text as ToString, with no field codes or ids.
        /// </summary>
        public override string ToDebug()
        {
            return ManagerNameFirstName;
        }

    }
}
