/*
 * Computes a fingerprint for a document or reconciliation act preview by concatenating the ids and
 * RemoteRevision values of the entity and of everything its printed form draws on, then hashing
 * the string with the hasher's SHA-1 method. When any of those revisions changes locally, the
 * string and the hash change, which lets a cache keyed by the hash tell stale previews from
 * current ones. Both public methods share the contractor and bank-account helpers, which read the
 * organization scope, and both append the organization's current revision.
 */
using System;
using System.Linq;
using System.Text;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentPreviewCacheHasher
    {
        private readonly IOrganizationScope organizationScope;
        private readonly Func<DomainModel.Organizations.OrganizationRepository> organizationRepositoryFactory;
        private readonly IHasher hasher;
        private readonly DocumentTemplateIndex documentTemplateIndex;

        public DocumentPreviewCacheHasher(
            IOrganizationScope organizationScope,
            Func<DomainModel.Organizations.OrganizationRepository> organizationRepositoryFactory,
            IHasher hasher, DocumentTemplateIndex documentTemplateIndex)
        {
            this.organizationScope = organizationScope;
            this.organizationRepositoryFactory = organizationRepositoryFactory;
            this.hasher = hasher;
            this.documentTemplateIndex = documentTemplateIndex;
        }

        public string GetDocumentHash(ReconciliationAct act)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(act.Id);
            stringBuilder.Append(act.RemoteRevision);
            stringBuilder.Append(act.TotalSum);
            stringBuilder.Append(act.StartDate.ToString());
            stringBuilder.Append(act.EndDate.ToString());
            AddContractor(act.ContractorId, stringBuilder);
            // An act involves a single contractor, so its bank accounts are gathered from a
            // one-element id array.
            AddContractorsBankAccounts(new Guid?[] {act.ContractorId}, stringBuilder);
            stringBuilder.Append(organizationRepositoryFactory().Get().RemoteRevision);

            return hasher.GetSha1Hash(stringBuilder.ToString());
        }

        public string GetDocumentHash(DomainModel.Documents.Document document)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(document.Id);
            stringBuilder.Append(document.RemoteRevision);
            // Each item's id and revision are appended in the order the query returns them, so
            // adding, removing or editing an item changes the hash.
            var documentItems = organizationScope.Select<DomainModel.Documents.DocumentItem>().Where(x => x.DocumentId == document.Id).ToArray();
            foreach (var documentItem in documentItems)
            {
                stringBuilder.Append(documentItem.Id).Append(documentItem.RemoteRevision);
            }

            AddContractor(document.ContractorId, stringBuilder);
            AddContractor(document.ConsigneeId, stringBuilder);
            AddContractor(document.PrincipalId, stringBuilder);
            AddContractor(document.FromContractor, stringBuilder);
            AddContractorsBankAccounts(new Guid?[] {document.ContractorId, document.ConsigneeId}, stringBuilder);
            // Null and Guid.Empty both mean no bank account; otherwise the id is always appended,
            // and the account's revision is added only when it exists locally.
            if (document.BankAccountId != null && document.BankAccountId != Guid.Empty)
            {
                var bankAccount = organizationScope.GetByIdOrDefault<DomainModel.BankAccounts.BankAccount>(document.BankAccountId.Value);
                stringBuilder.Append(document.BankAccountId.Value);
                if (bankAccount != null)
                {
                    stringBuilder.Append(bankAccount.RemoteRevision);
                }
            }

            stringBuilder.Append(organizationRepositoryFactory().Get().RemoteRevision);

            // A custom template contributes its revision, or a fixed marker when the index lacks
            // it, followed by the template id; without a custom template a separate
            // standard-template marker is appended.
            if (document.CustomTemplateId != null)
            {
                var documentTemplate = documentTemplateIndex.GetByIdOrDefault(document.CustomTemplateId.Value);
                if (documentTemplate != null)
                {
                    stringBuilder.Append(documentTemplate.RemoteRevision);
                }
                else
                {
                    stringBuilder.Append("unknown_template");
                }

                stringBuilder.Append(document.CustomTemplateId.Value);
            }
            else
            {
                stringBuilder.Append("standart_template");
            }

            return hasher.GetSha1Hash(stringBuilder.ToString());
        }

        private void AddContractorsBankAccounts(Guid?[] contractors, StringBuilder hashBuilder)
        {
            // Null ids are dropped before querying; ids and bank-account revisions are each joined
            // with underscores, so two ids give "id1_id2".
            var ids = contractors.Where(x => x != null).ToArray();
            var bankAccounts = organizationScope.Select<ContractorBankAccount>().Where(x => ids.Contains(x.ContractorId)).ToArray();
            
            hashBuilder.Append(ids.JoinStrings("_"));
            hashBuilder.Append(bankAccounts.Select(x => x.RemoteRevision).JoinStrings("_"));
        }

        /// <summary>
        /// Appends nothing for a null id; for a contractor missing locally only the id goes in, so
        /// the hash still changes once the contractor arrives with its revision.
        /// </summary>
        private void AddContractor(Guid? contractorId, StringBuilder hashBuilder)
        {
            if (contractorId == null)
            {
                return;
            }

            hashBuilder.Append(contractorId.Value);

            var contractor = organizationScope.GetByIdOrDefault<Contractor>(contractorId.Value);

            if (contractor == null)
            {
                return;
            }

            hashBuilder.Append(contractor.RemoteRevision);
        }
    }
}
