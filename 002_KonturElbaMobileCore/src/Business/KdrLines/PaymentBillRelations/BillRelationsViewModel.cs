/*
 * Lists a document contractor's money movements (KdrLine rows) so the user can link them to the
 * document, and lets a new movement be created and added to the list. Init stores the document.
 * GetAllRelations picks movements whose credit flag matches the document's direction, joins them
 * with their PaymentBillRelation links and builds one row per movement. SetRelatedMoneyAndSum
 * totals what is already paid against the document. CreateMoney opens the movement editor in a
 * modal, and its result comes back through UpdateData as an extra row. The paymentBillRelations
 * array filled by the loader is also where GetRemoteRevisionOfRelation reads revisions from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.PaymentRepository;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Profiler;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines.PaymentBillRelations
{
    /// <summary>
    /// Screen that links movements to one document; the base class holds the list, the totals and
    /// the save flow that the overrides here feed.
    /// </summary>
    public class BillRelationsViewModel
        : PaymentBillRelationBaseViewModel, IInitableModel<BillRelationsViewModel.InitData>, IModalPage
    {
        /// <summary>
        /// Used by CreateMoney to check whether a new movement may be created at all.
        /// </summary>
        private readonly KdrLineCreateService kdrLineCreateService;
        /// <summary>
        /// Worked out once in the constructor from the abonent context; it only drives
        /// IsShowCreateMoneyButton.
        /// </summary>
        private readonly bool isManager;

        /// <summary>
        /// The document whose links are shown; it is set only through Init and read by almost every
        /// member, so it must be set before any of them runs.
        /// </summary>
        private Documents.DocumentViewData documentData
        {
            get;
            set;
        }

        /// <summary>
        /// Reads isIncoming, so it throws if documentData has not been set yet.
        /// </summary>
        public override string Title => isIncoming ? "Списания" : "Поступления";

        public override string TitleTopRightButton => "Сохранить";

        public override string TextForRelatedLabelHeader => "Оплачено";

        public string TextForCreatingButton => isIncoming ? "Создать списание" : "Создать поступление";

        /// <summary>
        /// Recomputed on every read from the document type; it also chooses which movements are
        /// listed, because the loader matches it against KdrLine.IsCredit.
        /// </summary>
        private bool isIncoming => MobileDocumentTypesIncoming.Types.Contains(documentData.Document.Type);

        public bool IsShowCreateMoneyButton => !isManager;

        public BillRelationsViewModel(
            IServer server,
            ExceptionsHandler exceptionsHandler,
            IOrganizationScope organizationScope,
            PaymentBillRelationRepository paymentBillRelationRepository,
            DocumentViewBuilder documentViewBuilder,
            IDialogs dialogs,
            IProfiler profiler,
            IAbonentContext abonentContext,
            ICurrentDateService currentDateService,
            AnalyticsWrapper analytics,
            KdrLineCreateService kdrLineCreateService)
            : base(
                server,
                exceptionsHandler,
                organizationScope,
                paymentBillRelationRepository,
                documentViewBuilder,
                dialogs,
                profiler,
                currentDateService,
                analytics)
        {
            this.kdrLineCreateService = kdrLineCreateService;
            // Evaluated once, so a role change does not reach an open screen.
            isManager = ContextHelpers.IsManager(abonentContext);
        }

        /// <summary>
        /// Fills ListDataSource with one row per candidate movement and also replaces the shared
        /// paymentBillRelations array.
        /// </summary>
        protected override void GetAllRelations()
        {
            var resultRelations = new List<PaymentBillRelationViewData>();
            // Takes the 998 newest movements of the document's contractor in the matching
            // direction that allow links.
            var kdrLines = organizationScope.Select<KdrLine>()
                .Where(x => documentData.Document.ContractorId == x.ContractorId
                            && x.IsCredit == isIncoming
                            && x.CanGetRelations)
                .OrderByDescending(x => x.Created)
                .Take(998)
                .ToArray();

            var kdrLinesIds = kdrLines.Select(y => y.Id).ToList();

            // Must be assigned before GetRelationDocsWithKdrLine, which reads this field rather
            // than querying again.
            paymentBillRelations = organizationScope.Select<PaymentBillRelation>()
                .Where(x => kdrLinesIds.Contains(x.PaymentId))
                .ToArray();

            var relationDocsWithKdrLine = GetRelationDocsWithKdrLine(kdrLines);
            // Each movement falls into one of three cases: linked to this document, linked only
            // elsewhere with money left, or not linked at all.
            foreach (var kdrLine in kdrLines)
            {
                if (relationDocsWithKdrLine.Contains(kdrLine.Id))
                {
                    var paymentBillrelations = relationDocsWithKdrLine[kdrLine.Id].ToArray();
                    // Total of the movement already spent on any document, this one included.
                    var allConnectedMoney = paymentBillrelations.Sum(x => x.UsedSum);
                    // Example: Sum 1000 with links of 300 to another document and 200 to this one
                    // gives AllConnectedMoney 500 and ConnectedSumToCurrentDoc 200.
                    if (paymentBillrelations.Select(x => x.BillId).Contains(documentData.Document.Id))
                    {
                        var connectedSumToCurrentDoc = paymentBillrelations.Where(x => x.BillId == documentData.Document.Id).Sum(y => y.UsedSum);
                        resultRelations.Add(
                            new PaymentBillRelationViewData
                            {
                                Id = paymentBillrelations.FirstOrDefault(x => x.BillId == documentData.Document.Id).Id,
                                KdrLine = kdrLine,
                                DocumentViewData = documentData,
                                DocumentName = KdrLineHelpers.GetDocumentName(kdrLine),
                                DateOfDocument = "от " + DateTimeHelpers.FormatDayMonthGenitiveForOnlyCurrentYear(kdrLine.Date, false, null),
                                ConnectedSumToCurrentDoc = connectedSumToCurrentDoc,
                                AllConnectedMoney = allConnectedMoney,
                                AllAmountMoney = kdrLine.Sum,
                                HasRelationWithCurrentDoc = connectedSumToCurrentDoc > 0,
                                OldValueAllConnectedMoney = allConnectedMoney,
                                OldValueConnectedSumToCurrentDoc = connectedSumToCurrentDoc
                            });
                    }
                    else if (allConnectedMoney != kdrLine.Sum)
                    {
                        // Unlinked rows get a fresh id and a null linked sum; the Old values
                        // record the starting state.
                        resultRelations.Add(new PaymentBillRelationViewData
                        {
                            Id = Guid.NewGuid(),
                            KdrLine = kdrLine,
                            DocumentViewData = documentData,
                            DocumentName = KdrLineHelpers.GetDocumentName(kdrLine),
                            DateOfDocument = "от " + DateTimeHelpers.FormatDayMonthGenitiveForOnlyCurrentYear(kdrLine.Date, false, null),
                            ConnectedSumToCurrentDoc = null,
                            AllConnectedMoney = allConnectedMoney,
                            AllAmountMoney = kdrLine.Sum,
                            HasRelationWithCurrentDoc = false,
                            OldValueAllConnectedMoney = allConnectedMoney,
                            OldValueConnectedSumToCurrentDoc = 0
                        });
                    }
                }
                else
                {
                    resultRelations.Add(new PaymentBillRelationViewData
                    {
                        Id = Guid.NewGuid(),
                        KdrLine = kdrLine,
                        DocumentViewData = documentData,
                        DocumentName = KdrLineHelpers.GetDocumentName(kdrLine),
                        DateOfDocument = "от " + DateTimeHelpers.FormatDayMonthGenitiveForOnlyCurrentYear(kdrLine.Date, false, null),
                        ConnectedSumToCurrentDoc = null,
                        AllConnectedMoney = 0,
                        AllAmountMoney = kdrLine.Sum,
                        HasRelationWithCurrentDoc = false,
                        OldValueAllConnectedMoney = 0,
                        OldValueConnectedSumToCurrentDoc = 0
                    });
                }
            }

            // Rows with a positive linked sum come first, newest movement first within each group;
            // a null linked sum compares as not greater than zero.
            ListDataSource = resultRelations
                .OrderByDescending(o => o.ConnectedSumToCurrentDoc > 0)
                .ThenByDescending(o => o.KdrLine.Created)
                .ToList();
        }

        /// <summary>
        /// Groups the already loaded links by movement id, so one movement can map to several
        /// documents.
        /// </summary>
        private ILookup<Guid, PaymentBillRelation> GetRelationDocsWithKdrLine(KdrLine[] kdrLines)
        {
            var kdrLinesIds = kdrLines.Select(x => x.Id).ToArray();

            using (profiler.Step("GetRelatedDocuments"))
            {
                return paymentBillRelations
                    .Where(x => kdrLinesIds.Contains(x.PaymentId))
                    .ToArray()
                    .ToLookup(x => x.PaymentId);
            }
        }

        /// <summary>
        /// Refuses with an alert when creation is not allowed; otherwise opens the movement editor
        /// prefilled with what is still unpaid.
        /// </summary>
        public IActionResult CreateMoney()
        {
            if (!kdrLineCreateService.CanCreateKdrLine)
            {
                return new AlertActionResult(
                    "Оплатите любой тариф, чтобы создавать новые " + (isIncoming ? "списания" : "поступления"));
            }

            // A missing contractor id is passed on as Guid.Empty.
            var contractor = organizationScope.GetByIdOrDefault<Kontur.Elba.Mobile.Core.DomainModel.Contractors.Contractor>(GetContractorId() ?? Guid.Empty);

            // Unpaid remainder clamped at zero: Sum 1000 and RelatedMoney 700 give 300,
            // RelatedMoney 1200 gives 0.
            var relatedMoney = Sum - RelatedMoney > 0 ? Sum - RelatedMoney : 0;

            var filter = new KdrLineListFilterData(
                contractor,
                extraFilter: isIncoming ? KdrLineIncomingFilterType.Incoming : KdrLineIncomingFilterType.Outgoing);

            var data = new EditKdrLineViewModelInputData(
                isIncoming,
                filter,
                relatedMoney: relatedMoney.GetValueOrDefault());
            // UpdateData is handed over as the callback that receives the editor's result.
            return new GoToModalFullScreenActionResult(typeof(EditKdrLineViewModel), data, UpdateData);
        }

        /// <summary>
        /// Adds the movement returned by the editor as a new row and recomputes RelatedMoney from
        /// all rows.
        /// </summary>
        private void UpdateData(object data)
        {
            var kdrLineViewModel = (EditKdrLineViewModel)data;

            // A zero sum is taken as no movement coming back, so nothing is added.
            if (kdrLineViewModel.KdrLine.Sum == 0)
            {
                return;
            }

            SendAnalyticsAboutChangeRelations("AddNewMoney");

            var result = new List<PaymentBillRelationViewData>();
            // Negative if the document is already overpaid; the new row is then left unlinked.
            var leftSum = Sum - RelatedMoney;

            result.Add(new PaymentBillRelationViewData
            {
                Id = Guid.NewGuid(),
                KdrLine = kdrLineViewModel.KdrLine,
                DocumentViewData = documentData,
                DocumentName = KdrLineHelpers.GetDocumentName(kdrLineViewModel.KdrLine),
                DateOfDocument = "от " + DateTimeHelpers.FormatDayMonthGenitiveForOnlyCurrentYear(kdrLineViewModel.KdrLine.Date, false, null),
                ConnectedSumToCurrentDoc = leftSum < 0 ? null : leftSum <= kdrLineViewModel.KdrLine.Sum ? leftSum : kdrLineViewModel.KdrLine.Sum,
                AllConnectedMoney = kdrLineViewModel.KdrLine.Sum,
                AllAmountMoney = kdrLineViewModel.KdrLine.Sum,
                HasRelationWithCurrentDoc = leftSum >= 0
            });

            // The new row joins the current list, keeping edits made to rows already shown.
            result = ListDataSource.Concat(result).ToList();

            // Same order as the loader, so the new row lands among the linked rows when its linked
            // sum is positive.
            ListDataSource = result
                .OrderByDescending(o => o.ConnectedSumToCurrentDoc > 0)
                .ThenByDescending(o => o.KdrLine.Created)
                .ToList();

            // Unlinked rows count as zero in the new total.
            RelatedMoney = result.Sum(x => x.ConnectedSumToCurrentDoc ?? 0);

            // Null when nothing has subscribed.
            RefreshUI?.Invoke();
        }

        public override string GetNoItemsText()
        {
            var kdrLineType = isIncoming ? "списаний" : "поступлений";
            return $"В сервисе нет {kdrLineType} по этому\nконтрагенту, которые можно связать\nс документом.";
        }

        /// <summary>
        /// Sum comes from the document view data, paid money from the link table.
        /// </summary>
        protected override void SetRelatedMoneyAndSum()
        {
            RelatedMoney = GetRelatedMoney(documentData.Document);
            Sum = documentData.Sum;
        }

        /// <summary>
        /// Adds UsedSum of every link to the document across all payments, not only the movements
        /// the loader took.
        /// </summary>
        private decimal GetRelatedMoney(Document document)
        {
            var relatedDocuments = organizationScope.Select<PaymentBillRelation>()
                .Where(x => x.BillId == document.Id)
                .ToArray();

            var relatedDocIds = relatedDocuments.Select(x => x.BillId).ToArray();

            decimal relatedMoney = 0;
            foreach (var relatedDocument in relatedDocuments)
            {
                if (relatedDocIds.Contains(relatedDocument.BillId))
                {
                    relatedMoney = relatedMoney + relatedDocument.UsedSum;
                }
            }
            return relatedMoney;
        }

        protected override Guid? GetContractorId()
        {
            return documentData.Document.ContractorId;
        }

        /// <summary>
        /// Looked up in the array the loader filled, so GetAllRelations must have run first.
        /// </summary>
        protected override long GetRemoteRevisionOfRelation(PaymentBillRelationViewData relation)
        {
            // FirstOrDefault returns 0 for a relation that was never saved and takes the first
            // link, as the loader does, if there are two between the same payment and document.
            return paymentBillRelations.Where(x => x.PaymentId == relation.KdrLine.Id && x.BillId == documentData.Document.Id).Select(x => x.RemoteRevision).FirstOrDefault();
        }

        /// <summary>
        /// A total equal to the document sum passes; only an excess is rejected.
        /// </summary>
        protected override ValidationResult IsValidRelatedMoney(decimal relatedMoney)
        {
            if (relatedMoney > Sum)
            {
                return ValidationResult.Error("Связываемая сумма больше суммы документа");
            }
            return ValidationResult.Success();
        }

        /// <summary>
        /// A null DocumentData leaves the earlier document in place; either way the screen is
        /// switched to document mode before the base Init runs.
        /// </summary>
        public void Init(InitData data)
        {
            if (data.DocumentData != null)
            {
                documentData = data.DocumentData;
            }

            IsRelationsOfDocument = true;
            Init();
        }

        /// <summary>
        /// Gives the caller a constant false as the screen's output.
        /// </summary>
        public object Output()
        {
            return false;
        }

        /// <summary>
        /// Carries the document to Init; it may hold null, which Init tolerates.
        /// </summary>
        public class InitData
        {
            public DocumentViewData DocumentData { get; }

            public InitData(DocumentViewData documentData)
            {
                DocumentData = documentData;
            }
        }
    }
}
