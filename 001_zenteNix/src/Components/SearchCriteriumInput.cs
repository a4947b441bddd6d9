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
            return properties.Last().GetCustomAttribute<InputAttribute>();
        }
    }
}
