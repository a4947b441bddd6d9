/*
 * Wraps one kcd_art part line with its maker, reference, designation and quantity, plus the
 * number, soc, succ and contract-key columns also found on movement records.
 */
using System;

using Newtonsoft.Json;

using SQLite.Net.Attributes;

using zenteNix.Models;
using zenteNix.Components;
using zenteNix.Views;

namespace zenteNix.ViewModels
{
    [GuidColumn(nameof(PartOutItemViewModel_Guid))]
    public class PartOutItemViewModel : BaseViewModel<kcd_art>
    {
        /// <summary>
        /// Unlike the other properties, the key has no Input attribute, so it is not tied to a
        /// kart_ column.
        /// </summary>
        [PrimaryKey]
        public Guid PartOutItemViewModel_Guid { get => GetInputValue(); set => SetInputValue(value); }

        [Input(description: "IS_cst", table: "kcd_art", column: "kart_constp")]
        public string Constp { get => GetInputValue(); set => SetInputValue(value); }
        [Input(description: "IS_reference", table: "kcd_art", column: "kart_refp")]
        public string Ref { get => GetInputValue(); set => SetInputValue(value); }
        [Input(description: "IS_designation", table: "kcd_art", column: "kart_desi")]
        public string Desi { get => GetInputValue(); set => SetInputValue(value); }
        /// <summary>
        /// A double, so the quantity can be fractional, for example 2.5.
        /// </summary>
        [Input(table: "kcd_art", column: "kart_qte")]
        public double Qte { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "kcd_art", column: "kart_numct")]
        public int Numct { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "kcd_art", column: "kart_soc")]
        public string Soc { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "kcd_art", column: "kart_succ")]
        public string Suc { get => GetInputValue(); set => SetInputValue(value); }

        /// <summary>
        /// Links the part line to its contract record by key only, with no contract view model as
        /// on movements.
        /// </summary>
        [Input(table: "kcd_art", column: "kart_kent_guid")]
        public Guid ContractGuid { get => GetInputValue(); set => SetInputValue(value); }
    }
}
