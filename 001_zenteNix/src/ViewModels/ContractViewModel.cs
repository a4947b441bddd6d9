using System;
using SQLite.Net.Attributes;
using zenteNix.Components;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// A rental contract (kcd_ent) with the rows its keys point to: customer account, contact,
    /// delivery and cash-customer addresses, branch, delivery note and movement.
    /// </summary>
    [GuidColumn(nameof(ContractViewModel_Guid))]
    public class ContractViewModel : BaseViewModel<kcd_ent>
    {
        [PrimaryKey]
        [Input(table: "kcd_ent", column: "kent_guid")]
        public Guid ContractViewModel_Guid { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "kcd_ent", column: "kent_cbse_guid")]
        public AccountViewModel Customer { get => GetInputValue(); }

        [Input(table: "kcd_ent", column: "kent_cres_guid")]
        public ManagerViewModel Manager { get => GetInputValue(); }

        /// <summary>
        /// The contract's address with code 'l'.
        /// </summary>
        [Input("IS_delivery", "kcd_ent", "kent_kadl_guid")]
        public AddressViewModel DeliveryAddress { get => GetInputValue(); }

        /// <summary>
        /// The contract's address with code 'f', which a customer without an account has.
        /// </summary>
        [Input("IS_cashcustomer", "kcd_ent", "kent_kadl2_guid")]
        public AddressViewModel CashCustomerAddress { get => GetInputValue(); }

        [Input(table: "kcd_ent", column: "kent_asuc_guid")]
        public BranchViewModel Branch { get => GetInputValue(); }

        [Input(table: "kcd_ent", column: "kent_kbon_guid")]
        public BonViewModel Note { get => GetInputValue(); }

        [Input(table: "kcd_ent", column: "kent_kmvt_guid")]
        public MouvementViewModel Mouvement { get => GetInputValue(); }

        /// <summary>
        /// The customer account holds the customer's address and coordinates.
        /// </summary>
        public AccountViewModel CustomerAddress => Customer;

        public string CustomerName => Customer?.Name;

        public string CustomerEmail => Customer?.Email;

        public string CustomerMobile => Manager?.MobilePhone;

        /// <summary>
        /// A coordinate of 0 counts as missing.
        /// </summary>
        public bool IsLonLat => CustomerAddress != null && CustomerAddress.Lat != 0 && CustomerAddress.Long != 0;
    }
}
