/*
 * Modal page view model that lists the documents of a kdr line's contractor that the line's money
 * can be related to. For each document it shows the document total, the sum related by all
 * payments, and the sum related by this line. Init must come first: it stores the line that every
 * other member reads, clears IsRelationsOfDocument and then calls the base Init. GetAllRelations
 * loads the relations for the selected documents into paymentBillRelations. SetRelatedMoneyAndSum
 * and GetRemoteRevisionOfRelation read those relations afterwards, so they only reflect relations
 * to listed documents. IsValidRelatedMoney caps the related amount at the line's Sum, and Output
 * always reports false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.PaymentRepository;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Profiler;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines.PaymentBillRelations
{
    public class PaymentRelationsViewModel : PaymentBillRelationBaseViewModel, IInitableModel<PaymentRelationsViewModel.InitData>, IModalPage
    {
        /// <summary>
        /// Set by Init; a null KdrLine in InitData leaves it unchanged, so a fresh instance would
        /// keep null.
        /// </summary>
        private KdrLine kdrLine { get; set; }
        /// <summary>
        /// Used only to word the over-sum error message; GetAllRelations reads kdrLine.IsCredit
        /// directly.
        /// </summary>
        private bool isCredit
        {
            get { return kdrLine.IsCredit; }
        }

        public class InitData
        {
            public KdrLine KdrLine { get; }

            public InitData(KdrLine kdrLine)
            {
                KdrLine = kdrLine;
            }
        }

        public override string Title  
        {
            get { return "Документы"; }
        }

        public override string TitleTopRightButton 
        {
            get { return "Связать"; }
        }

        public override string TextForRelatedLabelHeader 
        {
            get { return "Связано"; }
        }

        public PaymentRelationsViewModel(
            IServer server, ExceptionsHandler exceptionsHandler, IOrganizationScope organizationScope,
            PaymentBillRelationRepository paymentBillRelationRepository, DocumentViewBuilder documentViewBuilder,
            IDialogs dialogs, IProfiler profiler,  ICurrentDateService currentDateService, AnalyticsWrapper analytics)
            : base(server, exceptionsHandler, organizationScope, paymentBillRelationRepository, documentViewBuilder,
                dialogs, profiler, currentDateService, analytics)
        {
        }

        /// <summary>
        /// Builds ListDataSource, one row per selectable document. Documents whose items total zero
        /// are dropped. Already-related documents reuse the existing relation's Id and sums. Other
        /// documents get a fresh Guid and zero as this line's previous sum.
        /// </summary>
        protected override void GetAllRelations()
        {
            var relations = new List<PaymentBillRelationViewData>();
            Document[] documentsTemp;
            // A non-credit line takes documents of the default MobileDocumentType. Aborted ones
            // pass only when WasMarkedAsExpired. A credit line takes only IncomingTypes. Both
            // branches keep at most the 998 newest by Created.
            if (!kdrLine.IsCredit)
                documentsTemp = organizationScope.Select<Document>().Where(x => x.ContractorId == kdrLine.ContractorId 
                                                                                && x.Type == default(MobileDocumentType) 
                                                                                && (x.Status != MobileDocumentStatus.Aborted || x.Status == null || x.WasMarkedAsExpired))
                    .OrderByDescending(x => x.Created).Take(998).ToArray();
            else
                documentsTemp = organizationScope.Select<Document>().Where(x => x.ContractorId == kdrLine.ContractorId &&
                                                                        MobileDocumentTypesCanRelateWithMoney.IncomingTypes.Contains(x.Type))
                    .OrderByDescending(x => x.Created)
                    .Take(998).ToArray();

            var documentsIds = documentsTemp.Select(y => y.Id).ToList();

            // Assigned to the shared field, which the lookup below and the later overrides read,
            // so this must precede them.
            paymentBillRelations = organizationScope.Select<PaymentBillRelation>().Where(x => documentsIds.Contains(x.BillId)).ToArray();

            var paymentOrDocumentRelations = GetRelationPaymentsWithDoc(documentsTemp);

            // One query for all items, grouped by DocumentId. Indexing the lookup with a document
            // that has no items yields an empty sequence, whose sum is zero.
            var allItemsByDocId = GetDocumentItems(documentsTemp);

            foreach (var doc in documentsTemp)
            {
                var sumTotalItems = allItemsByDocId[doc.Id].Sum(y => y.Sum);

                if (sumTotalItems.GetValueOrDefault() != decimal.Zero)
                {
                    if (paymentOrDocumentRelations.Contains(doc.Id))
                    {
                        var paymentBillRelationByDoc = paymentOrDocumentRelations[doc.Id].ToArray();

                        var sumAllRelations = paymentBillRelationByDoc.Sum(x => x.UsedSum);

                        // Branch for documents this line is already related to.
                        if (paymentBillRelationByDoc.Select(x => x.PaymentId).Contains(kdrLine.Id))
                        {
                            // Example: total 1000, this line relates 300 and another payment 200.
                            // AllConnectedMoney is then 500, ConnectedSumToCurrentDoc is 300 and
                            // HasRelationWithCurrentDoc is true.
                            var currentRelatedSum = paymentBillRelationByDoc.Where(x => x.PaymentId == kdrLine.Id).Sum(y => y.UsedSum);

                            relations.Add(new PaymentBillRelationViewData
                            {
                                Id = paymentBillRelationByDoc.FirstOrDefault(x => x.PaymentId == kdrLine.Id).Id,
                                KdrLine = kdrLine,
                                DocumentViewData = documentViewBuilder.GetByIdOrDefault(doc.Id).Data,
                                DocumentName = $"{doc.GetTitle()} №{doc.Number}",
                                DateOfDocument = $"от {doc.Date:dd.MM.yyyy}",
                                ConnectedSumToCurrentDoc = currentRelatedSum,
                                AllConnectedMoney = sumAllRelations,
                                AllAmountMoney = sumTotalItems,
                                HasRelationWithCurrentDoc = currentRelatedSum > decimal.Zero,
                                OldValueAllConnectedMoney = sumAllRelations,
                                OldValueConnectedSumToCurrentDoc = currentRelatedSum
                            });
                        }
                        else
                        {
                            // A document fully covered by other payments is hidden. For example,
                            // with a total of 1000, other payments relating 1000 skip it, while
                            // 600 shows it with AllConnectedMoney 600.
                            if (sumAllRelations != sumTotalItems)
                                relations.Add(new PaymentBillRelationViewData
                                {
                                    Id = Guid.NewGuid(),
                                    KdrLine = kdrLine,
                                    DocumentViewData = documentViewBuilder.GetByIdOrDefault(doc.Id).Data,
                                    DocumentName = $"{doc.GetTitle()} №{doc.Number}",
                                    DateOfDocument = $"от {doc.Date:dd.MM.yyyy}",
                                    ConnectedSumToCurrentDoc = null,
                                    AllConnectedMoney = sumAllRelations,
                                    AllAmountMoney = sumTotalItems,
                                    HasRelationWithCurrentDoc = false,
                                    OldValueAllConnectedMoney = sumAllRelations,
                                    OldValueConnectedSumToCurrentDoc = decimal.Zero
                                });
                        }
                    }
                    else
                    {
                        // Documents without any relation start with every related amount at zero.
                        relations.Add(new PaymentBillRelationViewData
                        {
                            Id = Guid.NewGuid(),
                            KdrLine = kdrLine,
                            DocumentViewData = documentViewBuilder.GetByIdOrDefault(doc.Id).Data,
                            DocumentName = $"{doc.GetTitle()} №{doc.Number}",
                            DateOfDocument = $"от {doc.Date:dd.MM.yyyy}",
                            ConnectedSumToCurrentDoc = null,
                            AllConnectedMoney = decimal.Zero,
                            AllAmountMoney = sumTotalItems,
                            HasRelationWithCurrentDoc = false,
                            OldValueAllConnectedMoney = decimal.Zero,
                            OldValueConnectedSumToCurrentDoc = decimal.Zero
                        });
                    }
                }
            }

            // Rows with a positive sum from this line come first; a null sum compares as false.
            // Within each group, rows are ordered newest Created first.
            ListDataSource = relations.OrderByDescending(o => o.ConnectedSumToCurrentDoc > 0).ThenByDescending(o => o.DocumentViewData.Document.Created).ToList();
        }

        private ILookup<Guid, PaymentBillRelation> GetRelationPaymentsWithDoc(Document[] documents)
        {
            var docIds = documents.Select(x => x.Id).ToArray();
            // ToArray runs inside the step, so the profiled time covers the actual filtering.
            using (profiler.Step("GetRelatedMoney"))
            {
                return paymentBillRelations.Where(x => docIds.Contains(x.BillId)).ToArray().ToLookup(x => x.BillId);
            }
        }

        private ILookup<Guid, DocumentItem> GetDocumentItems(IEnumerable<Document> documents)
        {
            var documentIds = documents.Select(x => x.Id).ToArray();
            using (profiler.Step("GetDocumentItems"))
            {
                // Materialized inside the profiler step so the query cost is measured there.
                return organizationScope.Select<DocumentItem>().Where(x => documentIds.Contains(x.DocumentId)).ToArray().ToLookup(x => x.DocumentId);
            }
        }

        public override string GetNoItemsText()
        {
            return "В сервисе нет документов\nдля\u00A0связи. Их можно создать\nв\u00A0разделе «Документы»";
        }

        protected override void SetRelatedMoneyAndSum()
        {
            // Counts only relations to documents loaded by GetAllRelations, since
            // paymentBillRelations holds nothing else.
            RelatedMoney = paymentBillRelations.Where(x => x.PaymentId == kdrLine.Id).Sum(x => x.UsedSum);
            // The line's own Sum is the cap that IsValidRelatedMoney checks against.
            Sum = kdrLine.Sum;
        }

        protected override Guid? GetContractorId()
        {
            return kdrLine.ContractorId;
        }

        /// <summary>
        /// Returns 0 when this line has no relation to the document. If there is more than one, it
        /// takes the first, the same one whose Id the row uses.
        /// </summary>
        protected override long GetRemoteRevisionOfRelation(PaymentBillRelationViewData relation)
        {
            return paymentBillRelations.Where(x => x.PaymentId == kdrLine.Id && x.BillId == relation.DocumentViewData.Document.Id).Select(y=>y.RemoteRevision).FirstOrDefault();
        }

        protected override ValidationResult IsValidRelatedMoney(decimal relatedMoney)
        {
            // Equality passes: with Sum 5000, relating 5000 succeeds and 5000.01 fails.
            if (relatedMoney > Sum)
            {
                var docTypeText = isCredit ? "списания" : "поступления";
                return ValidationResult.Error("Связываемая сумма больше суммы " + docTypeText);
            }
            return ValidationResult.Success();
        }

        public void Init(InitData data)
        {
            if (data.KdrLine != null)
            {
                kdrLine = data.KdrLine;
            }
            // Cleared before the base Init runs, so that call sees the flag already set.
            IsRelationsOfDocument = false;
            Init();
        }

        public object Output()
        {
            // Returns false whatever relations were changed on the page.
            return false;
        }
    }
}
