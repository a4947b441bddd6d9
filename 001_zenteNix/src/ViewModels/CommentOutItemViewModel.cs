/*
 * Maps a kcd_com comment row, keyed by a Guid, to bindable properties.
 */
using System;
using SQLite.Net.Attributes;
using zenteNix.Components;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// One comment line of a contract (kcd_com), shown among the items out.
    /// </summary>
    [GuidColumn(nameof(CommentOutItemViewModel_Guid))]
    public class CommentOutItemViewModel : BaseViewModel<kcd_com>
    {
        /// <summary>
        /// The SQLite primary key, and the property GuidColumn names for the class.
        /// </summary>
        [PrimaryKey]
        [Input(table: "kcd_com", column: "kcom_guid")]
        public Guid CommentOutItemViewModel_Guid { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "kcd_com", column: "kcom_comment")]
        public string Comment { get => GetInputValue(); set => SetInputValue(value); }

        /// <summary>
        /// Guid of the contract the comment belongs to, stored in kcom_kent_guid.
        /// </summary>
        [Input(table: "kcd_com", column: "kcom_kent_guid")]
        public Guid ContractGuid { get => GetInputValue(); set => SetInputValue(value); }
    }
}
