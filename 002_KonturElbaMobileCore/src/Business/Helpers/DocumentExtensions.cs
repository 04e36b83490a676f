/*
 * Extension helpers that turn a document or document type into what a screen needs: the statuses a
 * user may pick, the starting status, whether a sum applies, titles in several grammatical cases,
 * a caption for a new document, a line total with NDS and discount, and whether a preview can be
 * fetched. Most Document overloads read Type (or Status and WasMarkedAsExpired) and pass it on to
 * the type-based overload. The nullable overloads turn null into an all-types caption or an empty
 * string.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Helpers.Reflection;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Mobile.Core.Business.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
    public static class DocumentExtensions
    {
        #region Статус документа

        /// <summary>
        /// Status choices shared by bills and invoices. GetStatusesByDocument returns these arrays
        /// themselves, not copies, so a caller that writes into one changes it for every later
        /// call.
        /// </summary>
        private static readonly MobileDocumentStatus?[] billStatuses = { MobileDocumentStatus.Draft, MobileDocumentStatus.Ready, MobileDocumentStatus.Sent, MobileDocumentStatus.Paid };
        /// <summary>
        /// The same list with Expired after Draft. It is used once a bill or invoice was marked as
        /// expired, so that status stays selectable.
        /// </summary>
        private static readonly MobileDocumentStatus?[] billStatusesExpired = { MobileDocumentStatus.Draft, MobileDocumentStatus.Expired, MobileDocumentStatus.Ready, MobileDocumentStatus.Sent, MobileDocumentStatus.Paid };

        public static string GetStatusName(this MobileDocumentStatus? status)
        {
            // A null status gives an empty string instead of a description.
            return status != null ? GetStatusName((MobileDocumentStatus)status) : "";
        }

        public static string GetStatusName(this Document document)
        {
            return GetStatusName(document.Status);
        }

        public static string GetStatusName(this MobileDocumentStatus status)
        {
            return status.GetDescription();
        }

        /// <summary>
        /// True only for types that GetStatusesByDocument lists. Any other type falls through to
        /// the empty array, so this gives false.
        /// </summary>
        public static bool CanChangeStatus(this Document document)
        {
            return GetStatusesByDocument(document).Length > 0;
        }

        public static MobileDocumentStatus?[] GetStatusesByDocument(this Document document)
        {
            switch (document.Type)
            {
                case MobileDocumentType.Bill:
                case MobileDocumentType.Invoice:
                    return document.WasMarkedAsExpired ? billStatusesExpired : billStatuses;
                case MobileDocumentType.Act:
                    return new MobileDocumentStatus?[] { MobileDocumentStatus.NotSigned, MobileDocumentStatus.SignedBySeller };
                case MobileDocumentType.WayBill:
                    // A waybill returned by the customer gets that status first in its list, so
                    // its current value is still among the choices. Otherwise only the two
                    // shipping states are offered.
                    if (document.Status == MobileDocumentStatus.ReturnedByCustomer)
                    {
                        return new MobileDocumentStatus?[] { MobileDocumentStatus.ReturnedByCustomer, MobileDocumentStatus.NotShipped, MobileDocumentStatus.Shipped };
                    }
                    return new MobileDocumentStatus?[] { MobileDocumentStatus.NotShipped, MobileDocumentStatus.Shipped };
                case MobileDocumentType.Contract:
                    return new MobileDocumentStatus?[] { MobileDocumentStatus.NotSigned, MobileDocumentStatus.SignedBySeller };
                case MobileDocumentType.Other:
                    return new MobileDocumentStatus?[] { MobileDocumentStatus.InProgress, MobileDocumentStatus.Completed };
                case MobileDocumentType.SimplifiedDocument:
                case MobileDocumentType.DocumentsPackage:
                    return new MobileDocumentStatus?[] { MobileDocumentStatus.NotSigned, MobileDocumentStatus.SignedBySeller };
            }

            // Types with no case, such as TaxInvoice, end here with an empty array rather than
            // null.
            return new MobileDocumentStatus?[0];
        }

        public static MobileDocumentStatus? GetDefaultStatus(this Document document)
        {
            return document.Type.GetDefaultStatus();
        }

        /// <summary>
        /// Gives the status a new document of this type starts in. The consignment,
        /// order-conversion and buyer's-title types have no status and give null. A type with no
        /// case, TaxInvoice for one, throws ArgumentOutOfRangeException, so callers must pass only
        /// types listed here.
        /// </summary>
        public static MobileDocumentStatus? GetDefaultStatus(this MobileDocumentType type)
        {
            switch (type)
            {
                case MobileDocumentType.Bill:
                case MobileDocumentType.Invoice:
                    return MobileDocumentStatus.Draft;
                case MobileDocumentType.Act:
                    return MobileDocumentStatus.NotSigned;
                case MobileDocumentType.WayBill:
                    return MobileDocumentStatus.NotShipped;
                case MobileDocumentType.Contract:
                    return MobileDocumentStatus.NotSigned;
                case MobileDocumentType.Other:
                    return MobileDocumentStatus.InProgress;
                case MobileDocumentType.SimplifiedDocument:
                case MobileDocumentType.DocumentsPackage:
                    return MobileDocumentStatus.NotSigned;
                case MobileDocumentType.ConsignmentAct:
                case MobileDocumentType.ConsignmentInvoice:
                case MobileDocumentType.ConvertReadyTechOrderToBill:
                case MobileDocumentType.BuyersTitle:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region Сумма документа

        /// <summary>
        /// A sum applies only when WithFacture is set, and never to contracts or retail
        /// revaluations, whatever that flag holds.
        /// </summary>
        public static bool HaveSum(this Document document)
        {
            return document.WithFacture && document.Type != MobileDocumentType.Contract && document.Type != MobileDocumentType.RetailRevaluation;
        }

        #endregion

        #region Заголовок документа

        public static string GetStandardTitle(this RecognizedDocument recognizedDocument)
        {
            // When Document or its Entity is null, the title comes from the recognition info's
            // type instead of the loaded entity.
            if (recognizedDocument.Document?.Entity == null)
            {
                return recognizedDocument.Info.DocumentType.GetStandardTitle();
            }
            return recognizedDocument.Document.Entity.Type.GetStandardTitle();
        }

        public static string GetStandardTitle(this MobileDocumentType type)
        {
            return ((MobileDocumentType?)type).GetStandardTitle();
        }

        public static string GetStandardTitle(this MobileDocumentType? type)
        {
            // Null means no type filter, so the all-types caption is returned.
            return type == null ? "Все типы документов" : ((MobileDocumentType)type).GetDescription();
        }

        public static string GetWithNDSTitle(this MobileDocumentType type)
        {
            return type.GetDescription() + " с НДС";
        }

        public static string GetTitle(this FilterDocumentType? type)
        {
            return (type == null) ? "Все типы документов" : ((FilterDocumentType)type).GetDescription();
        }

        public static string GetGenetiveMultipleTitle(this FilterDocumentType? type)
        {
            return (type == null) ? "Все типы документов" : ((FilterDocumentType)type).GetDescriptionGenetiveMultiple();
        }

        /// <summary>
        /// The cast converts by underlying enum value, so the result depends on FilterDocumentType
        /// using the same number as MobileDocumentType for this document's type.
        /// </summary>
        public static string GetAccusativeTitle(this Document document)
        {
            return ((FilterDocumentType?)document.Type).GetAccusativeTitle();
        }

        public static string GetAccusativeTitle(this FilterDocumentType? type)
        {
            return (type == null) ? "Все типы документов" : ((FilterDocumentType)type).GetDescriptionAccusative();
        }

        public static string GetGenetiveTitle(this MobileDocumentType type)
        {
            return type.GetDescriptionGenitive();
        }

        public static string GetInstrumentalTitle(this MobileDocumentType type)
        {
            return type.GetDescriptionInstrumental();
        }

        public static string GetStandardTitle(this Document document)
        {
            return document.Type.GetStandardTitle();
        }

        public static string GetPrepositionalTitle(this Document document)
        {
            return document.Type.GetDescriptionPrepositional();
        }

        public static string GetGenetiveMultipleTitle(this MobileDocumentType type)
        {
            return ((MobileDocumentType?)type).GetGenetiveMultipleTitle();
        }

        /// <summary>
        /// Unlike the FilterDocumentType overload, null here gives an empty string.
        /// </summary>
        public static string GetGenetiveMultipleTitle(this MobileDocumentType? type)
        {
            return type == null ? "" : ((MobileDocumentType)type).GetDescriptionGenetiveMultiple();
        }

        public static string GetGenetiveMultipleTitle(this Document document)
        {
            return document.Type.GetGenetiveMultipleTitle();
        }

        /// <summary>
        /// A Title set by the user wins, and a null or empty one falls back to the type's standard
        /// title. A Title of only spaces is not empty, so it is kept and then passed through
        /// CollapseMultipleSpaces and Trim.
        /// </summary>
        public static string GetTitle(this Document document)
        {
            return StringHelpers.CollapseMultipleSpaces(
                    !string.IsNullOrEmpty(document.Title) ? document.Title : document.GetStandardTitle()
                ).Trim();
        }

        /// <summary>
        /// Caption for creating a document of this type. Unlike GetDefaultStatus, an unlisted type
        /// gets the generic caption instead of throwing, and several types share one caption.
        /// </summary>
        public static string GetNewTitle(this MobileDocumentType type)
        {
            switch (type)
            {
                case MobileDocumentType.Bill:
                case MobileDocumentType.Invoice:
                    return "Новый счёт";
                case MobileDocumentType.Act:
                    return "Новый акт";
                case MobileDocumentType.WayBill:
                    return "Новая накладная";
                case MobileDocumentType.TaxInvoice:
                    return "Новая счёта-фактура";
                case MobileDocumentType.Contract:
                    return "Новый договор";
                case MobileDocumentType.Presentation:
                    return "Новый заказ";
                case MobileDocumentType.ProvideServicesAccepted:
                    return "Новый акт";
                case MobileDocumentType.ConsignmentAct:
                    return "Новый акт";
                case MobileDocumentType.ConsignmentInvoice:
                    return "Новая накладная";
                case MobileDocumentType.InStockAct:
                    return "Новый акт приёмки товара";
                case MobileDocumentType.RetailRevaluation:
                    return "Новый акт списания товара";
                case MobileDocumentType.ExpenseReport:
                    return "Новый авансовый отчёт";
                case MobileDocumentType.RetailReport:
                    return "Новый отчёт о рознице";
                case MobileDocumentType.PriceRevaluation:
                    return "Новая переоценка";
                case MobileDocumentType.OperationInventory:
                    return "Новая инвентаризация";
                case MobileDocumentType.Other:
                    return "Новый другой документ";
                case MobileDocumentType.ConvertReadyTechOrderToBill:
                    return "Новый счёт";
                case MobileDocumentType.SimplifiedDocument:
                case MobileDocumentType.DocumentsPackage:
                    return "Новый УПД";
                case MobileDocumentType.BuyersTitle:
                    return "Новый УПД";
                default:
                    return "Новый документ";
            }
        }

        public static string GetNewTitle(this Document document)
        {
            return document.Type.GetNewTitle();
        }

        #endregion

        /// <summary>
        /// Line total: price times quantity after discount, plus NDS on that amount. A null price
        /// gives null, and a zero price gives 0 before any other step. A bill without NDS forces
        /// NdsNone and treats the price as net. A null quantity counts as 1, and a null or zero
        /// discount as none; the discount is a percentage. Example with the price including NDS:
        /// price 120, rate 20, quantity 2, discount 10 gives net about 100, discounted 90, net
        /// total 180, NDS 36, result 216.
        /// </summary>
        public static decimal? CalcSum(MobileNdsRate Nds, bool isBillWithNds, bool isPriceWithNds, decimal? price, decimal? quantity, decimal? discount)
        {
            if (price == null)
                return null;
            if (price == 0)
                return 0;

            if (!isBillWithNds)
            {
                Nds = MobileNdsRate.NdsNone;
                isPriceWithNds = false;
            }

            // The table's rate is scaled by 100 to a percent, so a stored 0.2 becomes 20. A rate
            // missing from the table falls back through GetOrDefault.
            var nds = NdsHelpers.NdsRate.GetOrDefault(Nds) * 100;

            var disc = discount.NullOrZero() ? 0 : discount.GetValueOrDie();
            var qty = quantity ?? 1;

            // The net price is derived in decimal and is not rounded at this step.
            var price_without_nds = isPriceWithNds ? price.GetValueOrDie() * (100 / (100 + nds)) : price.GetValueOrDie();
            var price_discounted = disc > 0 ? price_without_nds * ((100 - disc) / 100) : price_without_nds;

            var result_without_nds = price_discounted * qty;
            var result_nds = result_without_nds * nds / 100;

            // The net and NDS parts are rounded separately with RoundWithCopeks before they are
            // added, so the total can differ from rounding the gross amount once. The sum is then
            // rounded again.
            var result = result_without_nds.RoundWithCopeks() + result_nds.RoundWithCopeks();

            return result.RoundWithCopeks();
        }

        /// <summary>
        /// A preview is available only for types in printableDocumentTypes. The static initializer
        /// fills that set before this method can read it, so it does not matter that the set is
        /// declared after this method.
        /// </summary>
        public static bool CanGetPreview(this Document document)
        {
            return printableDocumentTypes.Contains(document.Type);
        }

        private static readonly HashSet<MobileDocumentType> printableDocumentTypes = new HashSet<MobileDocumentType>
        {
            MobileDocumentType.Act,
            MobileDocumentType.Bill,
            MobileDocumentType.Invoice,
            MobileDocumentType.WayBill,
            MobileDocumentType.Contract,
            MobileDocumentType.TaxInvoice,
            MobileDocumentType.Other,
            MobileDocumentType.ProvideServicesAccepted,
            MobileDocumentType.DocumentsPackage,
            MobileDocumentType.SimplifiedDocument,
        };
    }
}
