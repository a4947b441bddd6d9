using System;
using zenteNix.ViewModels;

namespace zenteNix.Components
{
    /// <summary>
    /// Input of a setting's value, described by the setting's own InputAttFieldName.
    /// </summary>
    public class SettingInput : NorsarixInput
    {
        public SettingInput()
        {
            Property = nameof(SettingViewModel.Value);
        }

        protected override InputAttribute GetInputAttribute(out Type propertyType)
        {
            var setting = BindingContext as SettingViewModel;
            propertyType = setting == null ? null : typeof(object);
            return setting?.InputAttFieldName;
        }
    }
}
