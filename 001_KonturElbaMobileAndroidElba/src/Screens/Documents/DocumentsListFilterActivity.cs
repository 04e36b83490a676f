/*
 * Filter screen for document lists that adds a "need attention" chip block to the base filter
 * screen and fills the type chip block from the view model. The type chips come from the outgoing
 * or incoming type list, depending on Model.IsFilterOfOutcoming, and the chip for the chosen type
 * is then checked. Clicking the default or the extra chip in the attention block writes false or
 * true to Model.NeedAttention. SettingNeedAttentionBlock uses the field looked up in
 * OnActivityCreate, so it must run after that.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Text;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class DocumentsListFilterActivity : BaseListFilterActivity<DocumentsListFilterViewModel, DocumentListFilterData>
    {
        /// <summary>
        /// Stays null until OnActivityCreate finds it in the layout.
        /// </summary>
        private ChipsBlock needAttentionBlock;

        protected override void OnActivityCreate()
        {
            base.OnActivityCreate();
            needAttentionBlock = FindViewById<ChipsBlock>(Resource.Id.NeedAttentionBlock);
        }

        protected override void SettingTypeBlock()
        {
            // Outgoing types come from a method call, incoming types from a property.
            if (Model.IsFilterOfOutcoming)
            {
                SettingTypeBlock(Model.GetOutcomingTypesForFilter());
            }
            else
            {
                SettingTypeBlock(Model.IncomingTypesForFilter);
            }

            // With no chosen type, this code checks no chip.
            if (Model.ChoosedType != null)
                typeBlock.SetCheckedChip(Model.GetId(Model.ChoosedType));
        }

        protected override void SettingFilterViews()
        {
            base.SettingFilterViews();
            SettingNeedAttentionBlock();
        }

        private void SettingNeedAttentionBlock()
        {
            needAttentionBlock.Visibility = ViewStates.Visible;
            needAttentionBlock.IsVisibleExtraChip = ViewStates.Visible;
            needAttentionBlock.TextExtraChip = "Требующие внимания";

            needAttentionBlock.OnClickDefaultChip += () =>
            {
                Model.NeedAttention = false;
            };

            needAttentionBlock.OnClickExtraChip += () =>
            {
                Model.NeedAttention = true;
            };

            // Only the true case is set here, to restore a saved choice. When it is false, this
            // method leaves the chips as they are.
            if (Model.NeedAttention)
                needAttentionBlock.IsCheckedExtraChip = true;
        }

        private void SettingTypeBlock(IEnumerable<FilterDocumentType?> types)
        {
            foreach (var type in types)
            {
                // Each chip is labelled with the type's genitive plural title and built with the
                // type itself.
                var chip = CreateChip(type.GetGenetiveMultipleTitle(), type);
                typeBlock.AddChip(chip, false);
            }
        }
    }
}
