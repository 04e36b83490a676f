using Android.Content.Res;
using Android.Graphics;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    /// <summary>
    /// Maps a status to one of three levels (bad, good, normal) and picks the text, background or
    /// button colour for it. A null or unmapped status always gets the normal colours.
    /// </summary>
    public static class DetailDocumentActivityColorHelper
    {
        /// <summary>
        /// The bad and good levels use the same shared colour for text and background; only the
        /// normal level has its own text and background shades.
        /// </summary>
        static readonly Color TextBad = AndroidColors.DocumentStatusBad;
        static readonly Color TextGood = AndroidColors.DocumentStatusGood;
        static readonly Color TextNormal = Color.ParseColor("#1A1A1A");

        static readonly Color BackgroundBad = AndroidColors.DocumentStatusBad;
        static readonly Color BackgroundGood = AndroidColors.DocumentStatusGood;
        static readonly Color BackgroundNormal = Color.ParseColor("#999999");

        /// <summary>
        /// An empty state set matches every state, so each button list is one fixed colour.
        /// </summary>
        static readonly ColorStateList ButtonBad = new ColorStateList(new[] { new int[1] }, new[] { (int)Color.ParseColor("#FFC107") });
        static readonly ColorStateList ButtonGood = new ColorStateList(new[] { new int[1] }, new[] { (int)Color.ParseColor("#66BB6A") });
        static readonly ColorStateList ButtonNormal = new ColorStateList(new[] { new int[1] }, new[] { (int)Color.ParseColor("#366AF3") });

        public static ColorStateList GetDocumentStatusButtonColor(MobileDocumentStatus? status)
        {
            if (!status.HasValue)
                return ButtonNormal;
            switch (DocumentHelpers.GetStatusLevel(status.Value))
            {
                case DocumentStatusLevel.Bad:
                    return ButtonBad;
                case DocumentStatusLevel.Good:
                    return ButtonGood;
                case DocumentStatusLevel.Normal:
                    return ButtonNormal;
                default:
                    return ButtonNormal;
            }
        }

        public static Color GetDocumentStatusBackgroundColor(MobileDocumentStatus? status)
        {
            if (!status.HasValue)
                return BackgroundNormal;
            switch (DocumentHelpers.GetStatusLevel(status.Value))
            {
                case DocumentStatusLevel.Bad:
                    return BackgroundBad;
                case DocumentStatusLevel.Good:
                    return BackgroundGood;
                case DocumentStatusLevel.Normal:
                    return BackgroundNormal;
                default:
                    return BackgroundNormal;
            }
        }

        public static Color GetDocumentStatusTextColor(MobileDocumentStatus? status)
        {
            if (!status.HasValue)
                return TextNormal;
            switch (DocumentHelpers.GetStatusLevel(status.Value))
            {
                case DocumentStatusLevel.Bad:
                    return TextBad;
                case DocumentStatusLevel.Good:
                    return TextGood;
                case DocumentStatusLevel.Normal:
                    return TextNormal;
                default:
                    return TextNormal;
            }
        }

        /// <summary>
        /// For reconciliation, Debet is drawn as bad and Credit as good. Null and NoContractorSum
        /// fall through to normal.
        /// </summary>
        public static ColorStateList GetReconciliationStatusButtonColor(ContractorReconciliationInitialSumType? status)
        {
            switch (status)
            {
                case ContractorReconciliationInitialSumType.Debet:
                    return ButtonBad;
                case ContractorReconciliationInitialSumType.Credit:
                    return ButtonGood;
                case ContractorReconciliationInitialSumType.NoContractorSum:
                    return ButtonNormal;
                default:
                    return ButtonNormal;
            }
        }

        public static Color GetReconciliationStatusBackgroundColor(ContractorReconciliationInitialSumType? status)
        {
            switch (status)
            {
                case ContractorReconciliationInitialSumType.Debet:
                    return BackgroundBad;
                case ContractorReconciliationInitialSumType.Credit:
                    return BackgroundGood;
                case ContractorReconciliationInitialSumType.NoContractorSum:
                    return BackgroundNormal;
                default:
                    return BackgroundNormal;
            }
        }
    }
}
