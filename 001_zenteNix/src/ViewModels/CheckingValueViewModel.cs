/*
 * Wraps one agr_tab row as a list entry with a code, a table name and a description that prefers a
 * translation over the stored label. Key, code and name go through GetInputValue and
 * SetInputValue. Description reads and writes the model directly, and the background color lives
 * only in a field.
 */
using System;
using zenteNix.Components;
using zenteNix.Models;
using Xamarin.Forms;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// CheckingValueViewModel
    /// </summary>
    public class CheckingValueViewModel : BaseViewModel<agr_tab>, IListViewItem
    {
        /// <summary>
        /// Held only in this field for list display and not mapped to any column.
        /// </summary>
        Color _ItemBackgroundColor;

        /// <summary>
        /// CheckingValueKey
        /// </summary>
        [InputAttribute(DataBaseTable="agr_tab", DataBaseColumn="atab_guid")]
        public Guid CheckingValueKey
        {
            get { return GetInputValue("CheckingValueKey"); }
            set { SetInputValue(value, "CheckingValueKey"); }
        }

        /// <summary>
        /// Code
        /// </summary>
        [InputAttribute(DataBaseTable="agr_tab", DataBaseColumn="atab_code")]
        public string Code
        {
            get { return GetInputValue("Code"); }
            set { SetInputValue(value, "Code"); }
        }

        /// <summary>
        /// Name
        /// </summary>
        [InputAttribute(DataBaseTable="agr_tab", DataBaseColumn="atab_nom")]
        public string Name
        {
            get { return GetInputValue("Name"); }
            set { SetInputValue(value, "Name"); }
        }

        /// <summary>
        /// Description
        /// </summary>
        [InputAttribute(DataBaseTable="agr_tab", DataBaseColumn="atab_lib")]
        public string Description
        {
            get
            {
                // Try to find the value in languages
                string key = "ATAB_" + Model.atab_nom + "_" + Model.atab_code;
                // For table name "COLOR" and code "R" the key is "ATAB_COLOR_R". If the translator
                // returns the key itself or blank text, that counts as no translation.
                string translation = solbeRel.Translator.Instance[key];
                if (translation == key || string.IsNullOrWhiteSpace(translation))
                    // If translation failed then return atab_lib
                    translation = Model.atab_lib;

                return translation;
                }
            set
            {
                // The setter changes only atab_lib. When a translation exists, the getter keeps
                // returning it, so the new value is not seen through Description.
                if (Model.atab_lib != value)
                {
                    Model.atab_lib = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

    /// <summary>
    /// ItemBackgroundColor
    /// </summary>
    public Color ItemBackgroundColor
        {
            get
            {
                return _ItemBackgroundColor;
            }
            set
            {
                // Change notification fires only when the color actually differs.
                if (_ItemBackgroundColor != value)
                {
                    _ItemBackgroundColor = value;
                    RaisePropertyChanged("ItemBackgroundColor");
                }
            }
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns Description, so displays that rely on ToString show the translated text.
            return Description;
        }
        
    }
}
