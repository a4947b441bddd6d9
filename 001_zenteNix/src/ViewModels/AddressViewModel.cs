/*
 * Exposes a contract address row of kcd_adl as bindable properties, mapped by [Input] to its
 * columns through GetInputValue and SetInputValue.
 */
using zenteNix.Components;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// An address of a contract (kcd_adl).
    /// </summary>
    public class AddressViewModel : BaseViewModel<kcd_adl>
    {
        /// <summary>
        /// The text fields pass an IS_address_ text key as first argument; the coordinates below
        /// give only table and column.
        /// </summary>
        [Input("IS_address_name", "kcd_adl", "kadl_nom")]
        public string Name { get => GetInputValue(); set => SetInputValue(value); }

        [Input("IS_address_address1", "kcd_adl", "kadl_adr1")]
        public string Address1 { get => GetInputValue(); set => SetInputValue(value); }

        [Input("IS_address_address2", "kcd_adl", "kadl_adr2")]
        public string Address2 { get => GetInputValue(); set => SetInputValue(value); }

        [Input("IS_address_zipcode", "kcd_adl", "kadl_ptt")]
        public string ZipCode { get => GetInputValue(); set => SetInputValue(value); }

        [Input("IS_address_city", "kcd_adl", "kadl_bureauptt")]
        public string City { get => GetInputValue(); set => SetInputValue(value); }

        /// <summary>
        /// Coordinates are non-nullable doubles, like those of AccountViewModel.
        /// </summary>
        [Input(table: "kcd_adl", column: "kadl_latitude")]
        public double Lat { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "kcd_adl", column: "kadl_longitude")]
        public double Long { get => GetInputValue(); set => SetInputValue(value); }
    }
}
