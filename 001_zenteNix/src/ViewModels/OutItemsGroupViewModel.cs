/*
 * Groups items by the string TypeName, giving each group a translated title, a fold icon and an
 * item count. The list loads no data itself: ReadNextData returns an empty list and ResetOffset
 * does nothing.
 */
using zenteNix.Controllers;
using zenteNix.Models;
using solbeRel;

using System.Collections;
using System.Collections.Generic;

namespace zenteNix.ViewModels
{
    public class OutItemsGroupViewModel : BaseGroupViewModel<string, BaseViewModel>
    {
        /// <summary>
        /// For example, a Key of "Part" looks up "IS_Part".
        /// </summary>
        public string OutItemTitle => Translator.Instance["IS_" + Key];

        public string IconFoldUnfold
        {
            get
            {
                // An empty group, or one whose first item is fake, counts as folded and shows the
                // plus icon.
                if (this.Items.Count > 0 && !this.Items[0].IsFake)
                    return "Minus_2_Math_Black.png";
                else
                    return "Plus_2_Math_Black.png";
            }
        }

        public string NbOutItems
        {
            get
            {
                // For example, three real items give "3 " followed by the translation of IS_item.
                if (this.Items.Count > 0 && !this.Items[0].IsFake)
                    return this.Items.Count.ToString() + " " + Translator.Instance["IS_item"];
                else
                    return "";
            }
        }
    }

    public class OutItemsListViewModel : BaseGroupListViewModel<BaseViewModel, OutItemsGroupViewModel>
    {
        public OutItemsListViewModel()
        {
            GroupFieldName = "TypeName";
            GroupFieldFunc = vm => { return vm.TypeName; };
            NbItemToLoad = 0;
            IsSearchBarVisible = false;
        }
        public override string FilterTitleCount => CurrentFilter.FilterTitle;

        public override IList ReadNextData()
        {
            return new List<BaseViewModel>();
        }

        public override void ResetOffset() { }
    }
}
