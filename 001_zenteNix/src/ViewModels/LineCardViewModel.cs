/*
 * View-model for one mat_ctm row. It exposes the equipment number, value and designation through
 * the base class input store. It also keeps a background color that lives only in this object and
 * is mapped to no column.
 */
using zenteNix.Components;
using zenteNix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.ViewModels
{
    public class LineCardViewModel : BaseViewModel<mat_ctm>
    {
        #region Variable

        private Color _ItemBackgroundColor;
        public Color ItemBackgroundColor
        {
            get
            {
                return _ItemBackgroundColor;
            }
            // The event is raised only on a real change, so setting the same color twice sends no
            // second PropertyChanged.
            set
            {
                if (_ItemBackgroundColor != value)
                {
                    _ItemBackgroundColor = value;

                    RaisePropertyChanged("ItemBackgroundColor", false);
                }
            }
        }

        [Input(null, null, null, null, null, null, null, "mat_ctm", "mctm_nummat", false, null, false, null)]
        public int EquipmentNumber
        {
            get { return GetInputValue("EquipmentNumber"); }
            set { SetInputValue(value, "EquipmentNumber"); }
        }

        [Input(null, null, null, null, null, null, null, "mat_ctm", "mctm_valeur", false, null, false, null)]
        public string EquipmentValue
        {
            get { return GetInputValue("EquipmentValue"); }
            set { SetInputValue(value, "EquipmentValue"); }
        }

        /// <summary>
        /// Unlike the two properties above, the column here is mctg_lib, while the table argument
        /// stays mat_ctm.
        /// </summary>
        [Input(null, null, null, null, null, null, null, "mat_ctm", "mctg_lib", false, null, false, null)]
        public string EquipmentDesignation
        {
            get { return GetInputValue("EquipmentDesignation"); }
            set { SetInputValue(value, "EquipmentDesignation"); }
        }
        #endregion
    }
}
