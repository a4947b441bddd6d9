/*
 * Exposes a customer account row of cli_bse as bindable properties, each mapped by [Input] to one
 * column and read and written through the base class's GetInputValue and SetInputValue.
 */
using zenteNix.Components;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// A customer account (cli_bse) with its address and coordinates.
    /// </summary>
    public class AccountViewModel : BaseViewModel<cli_bse>
    {
        /// <summary>
        /// Only Name passes a first argument, the text key IS_customername; the other properties
        /// give just table and column.
        /// </summary>
        [Input("IS_customername", "cli_bse", "cbse_nomcli")]
        public string Name { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "cli_bse", column: "cbse_adr1")]
        public string Address { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "cli_bse", column: "cbse_ptt")]
        public string ZipCode { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "cli_bse", column: "cbse_bureauptt")]
        public string City { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "cli_bse", column: "cbse_pays")]
        public string Country { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "cli_bse", column: "cbse_tel")]
        public string Phone { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "cli_bse", column: "cbse_email")]
        public string Email { get => GetInputValue(); set => SetInputValue(value); }

        /// <summary>
        /// Latitude and longitude are non-nullable doubles, so an input on them has a numeric type
        /// with no null state.
        /// </summary>
        [Input(table: "cli_bse", column: "cbse_latitude")]
        public double Lat { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "cli_bse", column: "cbse_longitude")]
        public double Long { get => GetInputValue(); set => SetInputValue(value); }
    }
}
