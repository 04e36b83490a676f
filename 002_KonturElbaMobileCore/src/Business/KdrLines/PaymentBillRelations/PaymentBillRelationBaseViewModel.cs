/*
 * Backs a screen that links payments (KdrLine entries) with bill documents for one contractor.
 * Subclasses load rows into ListDataSource and set Sum. The shared code keeps three figures
 * consistent as the user toggles rows or types amounts: RelatedMoney, each row's amount tied to
 * the current item, and each row's total linked amount. RelatedMoney is the running total across
 * rows, and the subclass rule registered in Define checks it. Save rejects bad input, pulls from
 * the server behind an uncancelable wait window, then checks rows against the contractor's current
 * payments or documents and sends deletions before saves to the repository.
 */
namespace Kontur.Elba.Mobile.Core.Business.KdrLines.PaymentBillRelations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Analytics;

    using Common;

    using Business.Documents;

    using DomainModel;
    using DomainModel.Documents;
    using DomainModel.PaymentRepository;

    using Exceptions;

    using ModelBinding.ActionResults;
    using ModelBinding.Validation;
    using ModelBinding.ViewModel;

    using Profiler;

    using Storage;

    using Synchronization;

    using UI;
    using UI.ActionResults;
    using UI.Dialogs;

    [ViewModelApiRestrictions(RestrictionType.KdrLines)]
    public abstract class PaymentBillRelationBaseViewModel : ElbaViewModel, IDefineValidation
    {
        private readonly IServer server;

        private readonly ExceptionsHandler exceptionsHandler;

        private readonly PaymentBillRelationRepository paymentBillRelationRepository;

        private readonly IDialogs dialogs;

        private readonly AnalyticsWrapper analytics;

        private readonly ICurrentDateService currentDateService;

        protected readonly DocumentViewBuilder documentViewBuilder;

        protected readonly IProfiler profiler;

        protected readonly IOrganizationScope organizationScope;

        /// <summary>
        /// Relations loaded by the subclass.
        /// </summary>
        protected PaymentBillRelation[] paymentBillRelations;

        /// <summary>
        /// One row per payment or document that can be linked to the current item.
        /// </summary>
        public List<PaymentBillRelationViewData> ListDataSource;

        /// <summary>
        /// Invoked after the rows are reloaded from the alert shown when server data changed during
        /// save.
        /// </summary>
        public Action RefreshUI;

        public PaymentBillRelationBaseViewModel(IServer server, 
            ExceptionsHandler exceptionsHandler, 
            IOrganizationScope organizationScope, 
            PaymentBillRelationRepository paymentBillRelationRepository, 
            DocumentViewBuilder documentViewBuilder, 
            IDialogs dialogs, 
            IProfiler profiler, 
            ICurrentDateService currentDateService, 
            AnalyticsWrapper analytics)
        {
            this.server = server;
            this.exceptionsHandler = exceptionsHandler;
            this.organizationScope = organizationScope;
            this.paymentBillRelationRepository = paymentBillRelationRepository;
            this.documentViewBuilder = documentViewBuilder;
            this.dialogs = dialogs;
            this.profiler = profiler;
            this.currentDateService = currentDateService;
            this.analytics = analytics;
        }

        /// <summary>
        /// Order matters: CheckRelatedMoney recomputes RelatedMoney from ListDataSource, so the
        /// rows must be loaded first, and any RelatedMoney set by SetRelatedMoneyAndSum is
        /// replaced.
        /// </summary>
        protected void Init()
        {
            GetAllRelations();
            SetRelatedMoneyAndSum();
            CheckRelatedMoney();
        }
        
        protected abstract void GetAllRelations();
        
        /// <summary>
        /// DoSave reads a result of zero as "no relation stored remotely", so such rows are never
        /// sent for deletion.
        /// </summary>
        protected abstract long GetRemoteRevisionOfRelation(PaymentBillRelationViewData relation);

        protected abstract ValidationResult IsValidRelatedMoney(decimal relatedMoney);

        protected abstract void SetRelatedMoneyAndSum();

        protected abstract Guid? GetContractorId();

        public abstract string GetNoItemsText();

        public override DemoRegistrationBlockMode DemoRegistrationBlockMode => DemoRegistrationBlockMode.Hidden;
        
        public virtual string TextForRelatedLabelHeader { get; set; }

        public virtual string TitleTopRightButton { get; set; }

        public bool IsRelationsOfDocument { get; set; }

        /// <summary>
        /// False when Sum is null, because a lifted comparison with null is false.
        /// </summary>
        public bool IsRelatedMoneyMoreSum => RelatedMoney > Sum;

        public bool HasRelations => ListDataSource.Any();

        public decimal RelatedMoney { get; set; }

        public decimal OldValueRelatedMoney { get; private set; }

        public decimal? Sum { get; protected set; }

        public void Define(ValidationRules validationRules)
        {
            validationRules.Add(() => RelatedMoney, IsValidRelatedMoney);
        }

        /// <summary>
        /// Only positive row amounts count; null and negative ones are skipped, and an empty list
        /// gives 0. The result is also kept as OldValueRelatedMoney.
        /// </summary>
        public void CheckRelatedMoney()
        {
            RelatedMoney = ListDataSource.Where(x => x.ConnectedSumToCurrentDoc > default(decimal)).Sum(x => x.ConnectedSumToCurrentDoc) ?? 0;
            OldValueRelatedMoney = RelatedMoney;
        }

        /// <summary>
        /// The flag is always updated first, even when the early return is taken for a row whose
        /// amount is exactly zero.
        /// </summary>
        public void ChangeRelation(PaymentBillRelationViewData item, bool hasRelation)
        {
            var sign = -1;
            item.HasRelationWithCurrentDoc = hasRelation;
            if (item.ConnectedSumToCurrentDoc == default(decimal) && hasRelation)
            {
                return;
            }

            if (hasRelation)
            {
                SendAnalyticsAboutChangeRelations("RelationTurnOn");
                CalculateConnectedSum(item);
                // sign is -1, so ChangeRelatedMoney, which subtracts, raises RelatedMoney by the
                // row's amount.
                var sumToChange = sign * item.ConnectedSumToCurrentDoc;
                ChangeRelatedMoney(sumToChange ?? 0);
                // A null ConnectedSumToCurrentDoc adds nothing, so the previous AllConnectedMoney
                // is kept.
                ChangeAllConnectedMoneyOfItem(item, item.AllConnectedMoney + (item.ConnectedSumToCurrentDoc ?? 0));
                return;
            }

            SendAnalyticsAboutChangeRelations("RelationTurnOff");
            // Turning off lowers RelatedMoney and the row's total by the row's amount, then clears
            // it.
            ChangeRelatedMoney(item.ConnectedSumToCurrentDoc ?? 0);
            ChangeAllConnectedMoneyOfItem(item, item.AllConnectedMoney - (item.ConnectedSumToCurrentDoc ?? 0));
            item.ConnectedSumToCurrentDoc = null;
        }

        /// <summary>
        /// Fills an empty row amount with the smaller of the row's unlinked amount and what is left
        /// of Sum. Example: Sum 1000 and RelatedMoney 300 leave 700. A row with AllAmountMoney 500
        /// and AllConnectedMoney 100 gets 400, while an unlinked 900 gets 700. If Sum is null or
        /// nothing is left, the amount stays null.
        /// </summary>
        private void CalculateConnectedSum(PaymentBillRelationViewData item)
        {
            if (item.ConnectedSumToCurrentDoc != null)
            {
                return;
            }

            var sumRelatedMoney = Sum - RelatedMoney;
            var result = item.AllAmountMoney - item.AllConnectedMoney;
            item.ConnectedSumToCurrentDoc = result <= sumRelatedMoney && result != null
                    ? result
                    : (sumRelatedMoney > default(decimal) && sumRelatedMoney != null ? sumRelatedMoney : null);
        }

        private void ChangeRelatedMoney(decimal sum)
        {
            RelatedMoney -= sum;
        }

        private void ChangeAllConnectedMoneyOfItem(PaymentBillRelationViewData item, decimal sum)
        {
            item.AllConnectedMoney = sum;
        }

        /// <summary>
        /// Clearing the input removes the row's amount from RelatedMoney and resets the row's total
        /// to its original links to other items. A null original gives 0.
        /// </summary>
        public void ChangeSum(PaymentBillRelationViewData item, decimal? inputSum)
        {
            SendAnalyticsAboutChangeRelations("ChangeSum");
            if (inputSum == null)
            {
                ChangeRelatedMoney(item.ConnectedSumToCurrentDoc.GetValueOrDefault());
                ChangeAllConnectedMoneyOfItem(item, item.OldValueAllConnectedMoney - item.OldValueConnectedSumToCurrentDoc ?? 0);
                item.ConnectedSumToCurrentDoc = null;
                return;
            }

            // Rounds to two decimal places using Math.Round's default midpoint-to-even rule.
            inputSum = Math.Round(inputSum.Value, 2);
            if (item.ConnectedSumToCurrentDoc == null)
            {
                ChangeRelatedMoney(-inputSum ?? 0);
            }
            else
            {
                // Example: the old amount 200 and input 150 give a delta of 50, so RelatedMoney
                // drops by 50.
                var deltaSumConnectedToCurrentDoc = item.ConnectedSumToCurrentDoc - inputSum;
                // ReSharper disable once PossibleInvalidOperationException
                ChangeRelatedMoney(deltaSumConnectedToCurrentDoc.Value);
            }

            // A null OldValueAllConnectedMoney does not equal 0, so it takes the else branch.
            if (item.AllConnectedMoney == decimal.Zero || 
                item.OldValueAllConnectedMoney == 0)
            {
                ChangeAllConnectedMoneyOfItem(item, inputSum ?? 0);
            }
            else
            {
                // Original total, minus the original link to this item, plus the new input.
                // Example: 400 - 100 + 150 = 450. Any null operand makes the whole result 0.
                ChangeAllConnectedMoneyOfItem(item, item.OldValueAllConnectedMoney - item.OldValueConnectedSumToCurrentDoc + inputSum ?? 0);
            }
            item.ConnectedSumToCurrentDoc = inputSum;
        }

        /// <summary>
        /// While the row is within its amount and has a positive sum, the remainder is the amount
        /// still unlinked. Otherwise it is the amount minus the original links to other items; for
        /// example, 500 - (400 - 100) = 200. Null gives 0.
        /// </summary>
        public decimal CalculateRemainder(PaymentBillRelationViewData item)
        {
            var result = (item.AllAmountMoney - item.AllConnectedMoney >= 0) && item.ConnectedSumToCurrentDoc > 0
                             ? item.AllAmountMoney - item.AllConnectedMoney
                             : item.AllAmountMoney - (item.OldValueAllConnectedMoney - item.OldValueConnectedSumToCurrentDoc);
            return result.GetValueOrDefault();
        }

        /// <summary>
        /// True when the row had links before and not all of them were to the current item.
        /// </summary>
        public bool IsShowRemainder(PaymentBillRelationViewData item)
        {
            return item.OldValueAllConnectedMoney > default(decimal) && item.OldValueAllConnectedMoney != item.OldValueConnectedSumToCurrentDoc;
        }

        /// <summary>
        /// Returns a Russian error message, or an empty string when the row is acceptable. A null
        /// amount passes both checks, because lifted comparisons with null are false.
        /// </summary>
        public string ValidationInput(PaymentBillRelationViewData item)
        {
            if (item.AllConnectedMoney > item.AllAmountMoney)
            {
                return $"Можно связать не больше {CalculateRemainder(item)} {"₽"}";
            }

            if (item.ConnectedSumToCurrentDoc == default(decimal))
            {
                return "Укажите сумму для связывания";
            }

            return item.ConnectedSumToCurrentDoc < 0 ? "Укажите положительную сумму" : string.Empty;
        }

        public async Task<IActionResult> Save()
        {
            // Any row at or below zero, or linked beyond its amount, blocks saving; null amounts
            // do not match the comparison.
            var isAnyProblematicConnectedSumToDocument = ListDataSource.Any(x => x.ConnectedSumToCurrentDoc <= default(decimal) || x.AllConnectedMoney > x.AllAmountMoney);
            
            if (validation.ValidateAll().IsError || isAnyProblematicConnectedSumToDocument)
            {
                // When no row is at fault, the error must come from the RelatedMoney rule, which
                // the label reflects.
                SendAnalyticsAboutChangeRelations(isAnyProblematicConnectedSumToDocument ? "Error: InputError" : "Error: RelatedMoneyBiggerThanSum");
                return await Task.FromResult(new NoActionResult());
            }

            // DoSave runs only after the wait window and its pull have completed; Unwrap flattens
            // the nested task into its action result.
            return await dialogs.NewWaitWindow()
                .SetWaitText("Сохранение...")
                .SetUncancelable(true)
                .SetAction(async () => await Refresh())
                .ShowAsync()
                .ContinueWith(async a => await DoSave()).Unwrap();
        }

        private async Task Refresh()
        {
            try
            {
                await server.Pull();

            }
            catch (Exception e)
            {
                // The exception is handled here and not rethrown, so the save still proceeds after
                // a failed pull.
                exceptionsHandler.Handle(e);
                await Task.FromResult(new NoActionResult());
            }
        }

        private async Task<IActionResult> DoSave()
        {
           var contractorId = GetContractorId();

            var relationsForSave = new List<PaymentBillRelation>();
            var relationsForDelete = new List<PaymentBillRelation>();
            // Ids of the contractor's current payments and documents, used to detect rows whose
            // counterpart has moved or vanished on the server.
            var avaibleKdrLineIds = organizationScope.Select<KdrLine>().Where(x => x.ContractorId == contractorId).ToArray().Select(y => y.Id).ToArray();
            var avaibleDocumentIds = organizationScope.Select<Document>().Where(x => x.ContractorId == contractorId).ToArray().Select(y => y.Id).ToArray();
            foreach (var item in ListDataSource)
            {
                // A null amount also counts as non-zero here. One stale row aborts the whole save,
                // and nothing is sent to the repository.
                if ((IsRelationsOfDocument && !avaibleKdrLineIds.Contains(item.KdrLine.Id) && item.ConnectedSumToCurrentDoc != default(decimal)) ||
                    (!IsRelationsOfDocument && !avaibleDocumentIds.Contains(item.DocumentViewData.Document.Id) && item.ConnectedSumToCurrentDoc != default(decimal)))
                {
                    return await dialogs.NewAlert()
                               .SetHideCancelButton(true)
                               .SetMessage("На сервере что-то изменилось и Эльба не\u00A0смогла сохранить изменения")
                               .SetMainButton(
                                   new ButtonForAlert(
                                   "Назад", () =>
                                   {
                                       // Reloads the rows and totals so the screen reflects what
                                       // the pull brought in.
                                       Init();
                                       RefreshUI?.Invoke();
                                   }))
                               .ShowAsync();
                }

                var remoteRevision = GetRemoteRevisionOfRelation(item);
                // Rows with a real amount are saved. Empty or zero rows are deleted only when they
                // exist remotely.
                if (item.ConnectedSumToCurrentDoc != default(decimal) && item.ConnectedSumToCurrentDoc != null)
                {
                    relationsForSave.Add(Create(item, remoteRevision));
                }
                else if (remoteRevision != default(long))
                {
                    relationsForDelete.Add(Create(item, remoteRevision));
                }
            }

            if (relationsForDelete.Count > 0)
            {
                paymentBillRelationRepository.Delete(relationsForDelete);
            }

            if (relationsForSave.Count > 0)
            {
                paymentBillRelationRepository.Save(relationsForSave);
            }

            return new CloseScreenActionResult();
        }

        /// <summary>
        /// A null amount becomes 0; Created is stamped with today's date.
        /// </summary>
        private PaymentBillRelation Create(PaymentBillRelationViewData relation, long remoteRevision)
        {
            return new PaymentBillRelation
                       {
                           PaymentId = relation.KdrLine.Id,
                           BillId = relation.DocumentViewData.Document.Id,
                           UsedSum = relation.ConnectedSumToCurrentDoc.GetValueOrDefault(),
                           Id = relation.Id,
                           OrganizationId = relation.KdrLine.OrganizationId,
                           Created = currentDateService.Today(),
                           RemoteRevision = remoteRevision
                       };
        }

        protected void SendAnalyticsAboutChangeRelations(string action)
        {
            analytics.SendEvent("ChangeRelationsDocWithMoney", action, IsRelationsOfDocument ? "RelationsOfDocument" : " RelationsOfKdrLine");
        }
    }
}
