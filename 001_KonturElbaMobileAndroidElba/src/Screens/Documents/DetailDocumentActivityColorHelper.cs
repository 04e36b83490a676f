/*
 * Maps a document status or a reconciliation initial-sum type to one of three tiers: bad, good or
 * normal. Each tier has a text colour, a background colour and a button tint. Document statuses
 * are first reduced to a level by DocumentHelpers.GetStatusLevel. A null status, and any level
 * other than the three named ones, falls back to normal. Every colour is created once in a static
 * field, and the same instance is returned to every caller.
 */
using Android.Content.Res;
using Android.Graphics;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    public static class DetailDocumentActivityColorHelper
    {
        /// <summary>
        /// Bad and good text reuse the same AndroidColors values as the matching backgrounds. Only
        /// normal text and normal background differ from each other.
        /// </summary>
        static readonly Color TextBad = AndroidColors.DocumentStatusBad;
        static readonly Color TextGood = AndroidColors.DocumentStatusGood;
        static readonly Color TextNormal = Color.ParseColor("#1A1A1A");

        static readonly Color BackgroundBad = AndroidColors.DocumentStatusBad;
        static readonly Color BackgroundGood = AndroidColors.DocumentStatusGood;
        static readonly Color BackgroundNormal = Color.ParseColor("#999999");

        /// <summary>
        /// Each list holds a single state entry with a single colour, so the button tint resolves
        /// to that one colour in every state.
        /// </summary>
        static readonly ColorStateList ButtonBad = new ColorStateList(new[] { new int[1] }, new[] { (int)Color.ParseColor("#FFC107") });
        static readonly ColorStateList ButtonGood = new ColorStateList(new[] { new int[1] }, new[] { (int)Color.ParseColor("#66BB6A") });
        static readonly ColorStateList ButtonNormal = new ColorStateList(new[] { new int[1] }, new[] { (int)Color.ParseColor("#366AF3") });

        /// <summary>
        /// Declared as an extension on a nullable status, so it can be called on a status that is
        /// not known yet, which then gets the normal tint.
        /// </summary>
        public static ColorStateList GetDocumentStatusButtonColor(this MobileDocumentStatus? status)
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
                // Reached only if GetStatusLevel returns a level other than the three cases above;
                // such a level is drawn as normal.
                default:
                    return ButtonNormal;
            }
        }

        /// <summary>
        /// Same tier mapping as the button method, returning the background colour; null gives the
        /// grey normal background.
        /// </summary>
        public static Color GetDocumentStatusBackgroundColor(this MobileDocumentStatus? status)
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

        /// <summary>
        /// Same tier mapping for text; null gives the normal text colour.
        /// </summary>
        public static Color GetDocumentStatusTextColor(this MobileDocumentStatus? status)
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
        /// For reconciliation, ToContractor is drawn as bad and FromContractor as good. Null and Equals
        /// fall through to normal.
        /// </summary>
        public static ColorStateList GetReconciliationStatusButtonColor(ContractorReconciliationInitialSumType? status)
        {
            switch (status)
            {
                case ContractorReconciliationInitialSumType.ToContractor:
                    return ButtonBad;
                case ContractorReconciliationInitialSumType.FromContractor:
                    return ButtonGood;
                case ContractorReconciliationInitialSumType.Equals:
                    return ButtonNormal;
                default:
                    return ButtonNormal;
            }
        }

        /// <summary>
        /// Same mapping as GetReconciliationStatusButtonColor, but returns the background colour.
        /// Unlike the document methods it is not an extension, so it is called as a plain static
        /// method.
        /// </summary>
        public static Color GetReconciliationStatusBackgroundColor(ContractorReconciliationInitialSumType? status)
        {
            switch (status)
            {
                case ContractorReconciliationInitialSumType.ToContractor:
                    return BackgroundBad;
                case ContractorReconciliationInitialSumType.FromContractor:
                    return BackgroundGood;
                case ContractorReconciliationInitialSumType.Equals:
                    return BackgroundNormal;
                default:
                    return BackgroundNormal;
            }
        }
    }
}
