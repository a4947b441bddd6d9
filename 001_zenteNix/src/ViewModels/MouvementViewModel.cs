/*
 * Wraps one kcd_mvt movement record, and every property reads and writes through GetInputValue and
 * SetInputValue, labelled with the table and column it belongs to. Two pairs of properties share a
 * column: kmvt_kent_guid is shown both as a raw Guid and as a ContractViewModel, and
 * kmvt_ksou_guid both as a SubleaseViewModel and as a Guid. Equipment chooses between the sublease
 * and the plain equipment record.
 */
using System;

using Newtonsoft.Json;

using SQLite.Net.Attributes;

using zenteNix.Models;
using zenteNix.Components;
using zenteNix.Views;

namespace zenteNix.ViewModels
{
    [GuidColumn(nameof(MouvementViewModel_Guid))]
    public class MouvementViewModel : BaseViewModel<kcd_mvt>
    {
        [PrimaryKey]
        [Input(table: "kcd_mvt", column: "kmvt_guid")]
        public Guid MouvementViewModel_Guid { get => GetInputValue(); set => SetInputValue(value); }

        [Input(description: "is_outmeter", table: "kcd_mvt", column: "kmvt_compts")]
        public int OutCounter { get => GetInputValue(); set => SetInputValue(value); }

        [Input(description: "IS_returnmeter", table: "kcd_mvt", column: "kmvt_comptr")]
        public int InCounter { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "kcd_mvt", column: "kmvt_posm")]
        public string Position { get => GetInputValue(); set => SetInputValue(value); }

        [Input(description: "IS_equipmentid", table: "kcd_mvt", column: "kmvt_nummat")]
        public int? EquipmentID { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "kcd_mvt", column: "kmvt_numct")]
        public int Numct { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "kcd_mvt", column: "kmvt_soc")]
        public string Soc { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "kcd_mvt", column: "kmvt_succ")]
        public string Suc { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "kcd_mvt", column: "kmvt_kent_guid")]
        public Guid ContractGuid { get => GetInputValue(); set => SetInputValue(value); }
        /// <summary>
        /// Labelled with the same column as ContractGuid: one property gives the stored key, this
        /// one the linked contract view model.
        /// </summary>
        [Input(table: "kcd_mvt", column: "kmvt_kent_guid")]
        public ContractViewModel Contract { get => GetInputValue(); set => SetInputValue(value); }
        /// <summary>
        /// Has no setter, so it is only read, here by Equipment when no sublease is present.
        /// </summary>
        [Input(description: "IS_equipment", table: "kcd_mvt", column: "kmvt_mmat_guid")]
        public EquipmentViewModel Equipment_ { get => GetInputValue(); }
        [Input(table: "kcd_mvt", column: "kmvt_ksou_guid")]
        public SubleaseViewModel Sublease { get => GetInputValue(); set => SetInputValue(value); }
        [Input(table: "kcd_mvt", column: "kmvt_ksou_guid")]
        public Guid SubleaseGuid { get => GetInputValue(); set => SetInputValue(value); }

        /// <summary>
        /// True exactly when Sublease is non-null.
        /// </summary>
        public bool isSublease
        {
            get
            {
                if (Sublease != null) return true;
                return false;
            }
        }

        public IEquipmentViewModel Equipment
        {
            get
            {
                // The sublease wins: a movement that has both a sublease and equipment returns the
                // sublease. Both types must convert to IEquipmentViewModel for this to compile.
                if (Sublease != null)
                    return Sublease;
                else
                    return Equipment_;
            }
        }
    }
}
