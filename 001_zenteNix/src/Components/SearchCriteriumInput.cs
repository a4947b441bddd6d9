using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using zenteNix.ViewModels;

namespace zenteNix.Components
{
    /// <summary>
    /// Input of a search criterium's value, edited like the filtered property it names; editable
    /// as long as its filter is.
    /// </summary>
    public class SearchCriteriumInput : NorsarixInput
    {
        public SearchCriteriumInput()
        {
            Property = nameof(SearchCriteriumViewModel.Value);
        }

        private SearchCriteriumViewModel Criterium => BindingContext as SearchCriteriumViewModel;

        protected override BaseViewModel EditedViewModel => Criterium?.SearchFilter;

        protected override InputAttribute GetInputAttribute(out Type propertyType)
        {
            propertyType = null;
            Type searchType = Criterium?.SearchFilter?.SearchViewModelType;
            if (searchType == null || Criterium.FieldName == null || !searchType.TryGetRuntimeSubProperties(Criterium.FieldName, out List<PropertyInfo> properties))
            {
                return null;
            }
            propertyType = properties.Last().PropertyType;
            InputAttribute inputAtt = properties.Last().GetCustomAttribute<InputAttribute>();
            // A title may hold a slot for the title of the property it is reached through, as the
            // fields of the contract's delivery and cash-customer addresses do.
            if (inputAtt?.Title != null && properties.Count > 1)
            {
                inputAtt.Title = string.Format(inputAtt.Title, properties[properties.Count - 2].GetCustomAttribute<InputAttribute>()?.Title);
            }
            return inputAtt;
        }
    }
}
