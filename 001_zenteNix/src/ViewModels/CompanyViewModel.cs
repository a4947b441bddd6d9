/*
 * Maps the company table agr_soc to a view model whose only property is its asoc_lib name.
 */
using zenteNix.Components;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// A company (agr_soc).
    /// </summary>
    public class CompanyViewModel : BaseViewModel<agr_soc>
    {
        [Input(table: "agr_soc", column: "asoc_lib")]
        public string Name { get => GetInputValue(); set => SetInputValue(value); }
    }
}
