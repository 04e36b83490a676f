/*
 * Translates between the app's locally stored domain objects and the Mobile* data contracts
 * exchanged with the sync API, in both directions. ToMobile methods build an outgoing contract
 * from a local object, and ToLocal methods build a local object from an incoming contract. Each
 * public method allocates a new target and assigns it property by property, with no shared state
 * and no required call order. The contract's Revision maps to the local RemoteRevision, and for
 * documents and payments its Updated maps to RemoteUpdated, so the server revision round-trips
 * through storage. Many ToLocal methods set only type-specific fields in the initializer and then
 * chain one of two private helpers that fill the common identity fields on the same instance.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Deals;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.DomainModel.Iap;
using Kontur.Elba.Mobile.Core.DomainModel.Letters;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Iap;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using MobileGroup = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobileGroup;
using MobileGroupMapping = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobileGroupMapping;
using PaymentBillRelation = Kontur.Elba.Mobile.Core.DomainModel.PaymentBillRelation;
using PlannedPayment = Kontur.Elba.Mobile.Core.DomainModel.PlannedPayment;
using RecognizedDocument = Kontur.Elba.Mobile.Core.DomainModel.Documents.RecognizedDocument;
using Reminder = Kontur.Elba.Mobile.Core.DomainModel.Reminder;
using ReportingTask = Kontur.Elba.Mobile.Core.DomainModel.ReportingTask;
using ServerApplicationOption = Kontur.Elba.Mobile.Core.DomainModel.Groups.ServerApplicationOption;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    /// <summary>
    /// Holds no fields, so conversions never depend on one another. Some methods are extension
    /// methods, called as contractor.ToMobile(). The rest are called as Converter.ToMobile(x), and
    /// overload resolution picks the right one by parameter type.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Projects a full local Organization onto the smaller OrganizationMini summary, copying
        /// only identity, names, tax numbers and legal form. RemoteRevision is not set here, unlike
        /// in ToLocal(MobileOrganizationMini).
        /// </summary>
        public static OrganizationMini ToOrganizationMini(Organization organization)
        {
            return new OrganizationMini
            {
                Id = organization.Id,
                AbonentId = organization.AbonentId,
                Deleted = organization.Deleted,
                Created = organization.Created,
                OrganizationShortName = organization.OrganizationShortName,
                OrganizationFullName = organization.OrganizationFullName,
                Inn = organization.Inn,
                Kpp = organization.Kpp,
                Surname = organization.Surname,
                Name = organization.Name,
                Patronymic = organization.Patronymic,
                LegalForm = organization.LegalForm
            };
        }

        /// <summary>
        /// Builds the same summary from the server's mini contract. Here Revision is carried into
        /// RemoteRevision, so a summary made this way records the server revision it came from.
        /// </summary>
        public static OrganizationMini ToLocal(MobileOrganizationMini organization)
        {
            return new OrganizationMini
            {
                Id = organization.Id,
                AbonentId = organization.AbonentId,
                Deleted = organization.Deleted,
                RemoteRevision = organization.Revision,
                Created = organization.Created,
                OrganizationShortName = organization.OrganizationShortName,
                OrganizationFullName = organization.OrganizationFullName,
                Inn = organization.Inn,
                Kpp = organization.Kpp,
                Surname = organization.Surname,
                Name = organization.Name,
                Patronymic = organization.Patronymic,
                LegalForm = organization.LegalForm
            };
        }

        /// <summary>
        /// Sends a local KdrLine out as a MobilePayment. RemoteRevision and RemoteUpdated go back
        /// as Revision and Updated, so the server receives the revision the line was last synced
        /// at. BankNameDative is read only on the inbound path and is not sent.
        /// </summary>
        public static MobilePayment ToMobile(DomainModel.KdrLine kdrLine)
        {
            return new MobilePayment
            {
                Id = kdrLine.Id,
                Appendix = kdrLine.Appendix,
                ContractorId = kdrLine.ContractorId,
                Sum = kdrLine.Sum,
                BankAccountId = kdrLine.BankAccountId,
                IsCredit = kdrLine.IsCredit,
                Date = kdrLine.Date,
                OrganizationId = kdrLine.OrganizationId,
                FormOfMoney = kdrLine.FormOfMoney,
                ContractorBankAccountId = kdrLine.ContractorBankAccountId,
                CurrencyCharCode = kdrLine.CurrencyCharCode,
                Description = kdrLine.Description,
                Revision = kdrLine.RemoteRevision,
                Created = kdrLine.Created,
                TaxSum = kdrLine.TaxSum,
                OperationTypeDescription = kdrLine.OperationTypeDescription,
                KdrDocumentTypeCode = kdrLine.KdrDocumentTypeCode,
                Deleted = kdrLine.Deleted,
                DocumentNumber = kdrLine.DocumentNumber,
                OperationTypeCode = kdrLine.OperationTypeCode,
                CanGetRelations = kdrLine.CanGetRelations,
                FromBankIntegration = kdrLine.FromBankIntegration,
                FromCashIntegration = kdrLine.FromCashIntegration,
                OtherTypeContractorName = kdrLine.OtherTypeContractorName,
                Updated = kdrLine.RemoteUpdated,
                TaxType = kdrLine.TaxType,
                ContributionSubtype = kdrLine.ContributionSubtype,
                PenaltyType = kdrLine.PenaltyType,
                TaxScheme = kdrLine.TaxScheme,
                FeeSum = kdrLine.FeeSum,
                ContributionYear = kdrLine.ContributionYear
            };
        }

        /// <summary>
        /// Sends only identity, the two linked ids, the used sum, Created and the revision. Deleted
        /// and OrganizationId are not assigned and keep whatever MobilePaymentBillRelation starts
        /// with.
        /// </summary>
        public static MobilePaymentBillRelation ToMobile(PaymentBillRelation relation)
        {
            return new MobilePaymentBillRelation
            {
                Id = relation.Id,
                PaymentId = relation.PaymentId,
                BillId = relation.BillId,
                UsedSum = relation.UsedSum,
                Created = relation.Created,
                Revision = relation.RemoteRevision
            };
        }

        /// <summary>
        /// Comments and Contacts are turned into new arrays with ToArray, which throws if either is
        /// null. The inbound ToLocal passes them through EmptyIfNull first.
        /// </summary>
        public static MobileContractor ToMobile(this Contractor contractor)
        {
            return new MobileContractor
            {
                Id = contractor.Id,
                Deleted = contractor.Deleted,
                Revision = contractor.RemoteRevision,
                Created = contractor.Created,
                OrganizationId = contractor.OrganizationId,
                Name = contractor.Name,
                Inn = contractor.Inn,
                Kpp = contractor.Kpp,
                Address = contractor.Address,
                PostAddress = contractor.PostAddress,
                EqualAddresses = contractor.EqualAddresses,
                Site = contractor.Site,
                Comments = contractor.Comments.ToArray(),
                Contacts = contractor.Contacts.ToArray(),
                Okpo = contractor.Okpo,
                Ogrn = contractor.Ogrn,
                ShortName = contractor.ShortName,
                RepresentativeNameGenitive = contractor.RepresentativeNameGenitive,
                FioForSignature = contractor.FioForSignature,
                PassportData = contractor.PassportData,
                EmailRecipient = contractor.EmailRecipient,
                WithoutClosingDocuments = contractor.WithoutClosingDocuments,
            };
        }

        /// <summary>
        /// Sets the act's own contractor, period and total in the initializer.
        /// MobileOrganizationEntityToLocal then fills Id, Deleted, Created, OrganizationId and
        /// RemoteRevision on the same instance before it is returned.
        /// </summary>
        public static ReconciliationAct.ReconciliationAct ToLocal(MobileReconciliationAct result)
        {
            return new ReconciliationAct.ReconciliationAct
            {
                ContractorId = result.ContractorId,
                StartDate = result.StartDate,
                EndDate = result.EndDate,
                TotalSum = result.TotalSum
            }.MobileOrganizationEntityToLocal(result);
        }

        /// <summary>
        /// Comment is sent only when IsFilled accepts it; otherwise the contract gets null.
        /// DocumentImages is copied into a fresh array. The local IsPriceWithNds travels under the
        /// contract name IsSumWithNdsView, and RemoteRevision and RemoteUpdated go out as Revision
        /// and Updated.
        /// </summary>
        public static MobileDocument ToMobile(this Document document)
        {
            return new MobileDocument
            {
                BankAccountId = document.BankAccountId,
                Comment = document.Comment.IsFilled() ? document.Comment : null,
                ConsigneeBankAccountId = document.ConsigneeBankAccountId,
                ConsigneeId = document.ConsigneeId,
                ContractorBankAccountId = document.ContractorBankAccountId,
                ContractorId = document.ContractorId,
                Created = document.Created,
                Date = document.Date,
                Deleted = document.Deleted,
                DocumentImages = document.DocumentImages.ToArray(),
                Number = document.Number,
                Type = document.Type,
                Status = document.Status,
                Title = document.Title,
                DealId = document.DealId,
                WithNds = document.WithNds,
                PaymentDocumentDate = document.PaymentDocumentDate,
                PaymentDocumentNumber = document.PaymentDocumentNumber,
                FromContractor = document.FromContractor,
                WithFacture = document.WithFacture,
                OrganizationId = document.OrganizationId,
                Id = document.Id,
                Revision = document.RemoteRevision,
                Updated = document.RemoteUpdated,
                WithDiscount = document.WithDiscount,
                IsSumWithNdsView = document.IsPriceWithNds,
                PrincipalId = document.PrincipalId,
                WriteOffTypeTitle = document.WriteOffTypeTitle,
                NdsOperationType = document.NdsOperationType,
                SellerInvoiceNumber = document.SellerInvoiceNumber,
                CustomTemplateId = document.CustomTemplateId,
                CustomPlaceholders = document.CustomPlaceholders,
                ExpirationDate = document.ExpirationDate,
                StateContractIdentifier = document.StateContractIdentifier,
                SimplifiedDocumentStatus = document.SimplifiedDocumentStatus,
                ReasonDate = document.ReasonDate,
                WithRnpt = document.WithRnpt
            };
        }

        /// <summary>
        /// ProductName and UnitName go through the same IsFilled check as the document comment and
        /// become null when rejected. Unlike Document, the item has a single Updated field, which
        /// is sent as is rather than from a remote copy.
        /// </summary>
        public static MobileDocumentItem ToMobile(DocumentItem item)
        {
            return new MobileDocumentItem
            {
                Created = item.Created,
                Deleted = item.Deleted,
                Sum = item.Sum,
                OrganizationId = item.OrganizationId,
                Id = item.Id,
                Revision = item.RemoteRevision,
                Updated = item.Updated,
                ProductName = item.ProductName.IsFilled() ? item.ProductName : null,
                UnitName = item.UnitName.IsFilled() ? item.UnitName : null,
                Quantity = item.Quantity,
                Price = item.Price,
                NdsRate = item.NdsRate,
                DocumentId = item.DocumentId,
                Position = item.Position,
                Discount = item.Discount,
                ProductType = item.ProductType,
                Rnpt = item.Rnpt
            };
        }

        /// <summary>
        /// Plain field copy. ToLocal(MobileDeal) reads the same eleven fields back, so these values
        /// round-trip unchanged.
        /// </summary>
        public static MobileDeal ToMobile(Deal deal)
        {
            return new MobileDeal
            {
                Id = deal.Id,
                Deleted = deal.Deleted,
                Revision = deal.RemoteRevision,
                Created = deal.Created,
                OrganizationId = deal.OrganizationId,
                Name = deal.Name,
                Comment = deal.Comment,
                ContractorId = deal.ContractorId,
                Status = deal.Status,
                Incoming = deal.Incoming,
                CreatedAutomatically = deal.CreatedAutomatically,
            };
        }

        /// <summary>
        /// Regroups the flat local account fields into nested MobileAccountInfo and MobileBankInfo
        /// objects. For example, AccountNumber becomes Account.Account and BankName becomes
        /// Account.BankInfo.Name. Deleted, the revision and CurrencyCharCode are not assigned on
        /// this path.
        /// </summary>
        public static MobileBankAccount ToMobile(this BankAccount account)
        {
            return new MobileBankAccount
            {
                Account = new MobileAccountInfo
                {
                    Account = account.AccountNumber,
                    BankInfo = new MobileBankInfo
                    {
                        Bik = account.Bik,
                        Name = account.BankName,
                        CorrAccount = account.CorrAccount
                    },
                },
                Closed = account.Closed,
                Comment = account.Comment,
                Created = account.Created,
                OrganizationId = account.OrganizationId,
                Id = account.Id,
                Updated = account.Updated,
                IsDefault = account.IsDefault,
                Type = account.Type,
                AutomationType = account.AutomationType,
                PaymentTaxScheme = account.PaymentsTaxScheme,
            };
        }

        /// <summary>
        /// Uses the same nesting as the organization's own account, with ContractorId added to tie
        /// the account to its contractor.
        /// </summary>
        public static MobileContractorBankAccount ToMobile(this ContractorBankAccount account)
        {
            return new MobileContractorBankAccount
            {
                Account = new MobileAccountInfo
                {
                    Account = account.AccountNumber,
                    BankInfo = new MobileBankInfo
                    {
                        Bik = account.Bik,
                        Name = account.BankName,
                        CorrAccount = account.CorrAccount
                    }
                },
                Closed = account.Closed,
                Comment = account.Comment,
                Created = account.Created,
                OrganizationId = account.OrganizationId,
                Id = account.Id,
                Updated = account.Updated,
                Type = account.Type,
                ContractorId = account.ContractorId,
                PaymentTaxScheme = account.PaymentsTaxScheme,
                IsDefault = account.IsDefault,
            };
        }

        /// <summary>
        /// Only DocumentId is type-specific; every other field comes from
        /// MobileOrganizationEntityToLocal.
        /// </summary>
        public static Reminder ToLocal(MobileReminder reminder)
        {
            return new Reminder
            {
                DocumentId = reminder.DocumentId,
            }.MobileOrganizationEntityToLocal(reminder);
        }

        /// <summary>
        /// Builds the full outgoing organization. Deleted and the revision are not assigned, and
        /// TaxData is sent as TaxScheme. RegionAssigned, IfnsCode, IpCertificateOfStateRegistration
        /// and ClosingDate are read by ToLocal but not sent here.
        /// </summary>
        public static MobileOrganization ToMobile(this Organization organization)
        {
            return new MobileOrganization
            {
                Id = organization.Id,
                AbonentId = organization.AbonentId,
                Created = organization.Created,
                OrganizationShortName = organization.OrganizationShortName,
                OrganizationFullName = organization.OrganizationFullName,
                Phone = organization.Phone,
                Inn = organization.Inn,
                Kpp = organization.Kpp,
                Ogrn = organization.Ogrn,
                Okpo = organization.Okpo,
                PostOfTheBoss = organization.PostOfTheBoss,
                Surname = organization.Surname,
                Name = organization.Name,
                Patronymic = organization.Patronymic,
                BusinessAddress = organization.BusinessAddress,
                AccountantName = organization.AccountantName,
                AccountantSurname = organization.AccountantSurname,
                AccountantPatronymic = organization.AccountantPatronymic,
                BossName = organization.BossName,
                BossSurname = organization.BossSurname,
                BossPatronymic = organization.BossPatronymic,
                LegalForm = organization.LegalForm,
                TaxScheme = organization.TaxData,
                RegistrationDate = organization.RegistrationDate,
                Okved = organization.Okved,
                AddressInfo = organization.AddressInfo
            };
        }

        /// <summary>
        /// Builds the full local organization, carrying Revision into RemoteRevision. This copies
        /// more fields than the outbound method sends, so they are refreshed only from the server
        /// side.
        /// </summary>
        public static Organization ToLocal(MobileOrganization organization)
        {
            return new Organization
            {
                Id = organization.Id,
                AbonentId = organization.AbonentId,
                Deleted = organization.Deleted,
                RemoteRevision = organization.Revision,
                Created = organization.Created,
                OrganizationShortName = organization.OrganizationShortName,
                OrganizationFullName = organization.OrganizationFullName,
                Phone = organization.Phone,
                Inn = organization.Inn,
                Kpp = organization.Kpp,
                Ogrn = organization.Ogrn,
                Surname = organization.Surname,
                Name = organization.Name,
                Patronymic = organization.Patronymic,
                BusinessAddress = organization.BusinessAddress,
                RegionAssigned = organization.RegionAssigned,
                IpCertificateOfStateRegistration = organization.IpCertificateOfStateRegistration,
                LegalForm = organization.LegalForm,
                AccountantSurname = organization.AccountantSurname,
                AccountantName = organization.AccountantName,
                AccountantPatronymic = organization.AccountantPatronymic,
                BossSurname = organization.BossSurname,
                BossName = organization.BossName,
                BossPatronymic = organization.BossPatronymic,
                Okpo = organization.Okpo,
                PostOfTheBoss = organization.PostOfTheBoss,
                RegistrationDate = organization.RegistrationDate,
                Okved = organization.Okved,
                IfnsCode = organization.IfnsCode,
                AddressInfo = organization.AddressInfo,
                ClosingDate = organization.ClosingDate
            };
        }

        /// <summary>
        /// Copies the contract field by field. Comments and Contacts pass through EmptyIfNull
        /// before ToArray, so the stored arrays are new instances rather than the contract's own.
        /// </summary>
        public static Contractor ToLocal(this MobileContractor contractor)
        {
            var result = new Contractor
            {
                Id = contractor.Id,
                Deleted = contractor.Deleted,
                RemoteRevision = contractor.Revision,
                Created = contractor.Created,
                OrganizationId = contractor.OrganizationId,
                Name = contractor.Name,
                Inn = contractor.Inn,
                Kpp = contractor.Kpp,
                Address = contractor.Address,
                Comments = contractor.Comments.EmptyIfNull().ToArray(),
                Contacts = contractor.Contacts.EmptyIfNull().ToArray(),
                Okpo = contractor.Okpo,
                Ogrn = contractor.Ogrn,
                PostAddress = contractor.PostAddress,
                EqualAddresses = contractor.EqualAddresses,
                Site = contractor.Site,
                ShortName = contractor.ShortName,
                RepresentativeNameGenitive = contractor.RepresentativeNameGenitive,
                FioForSignature = contractor.FioForSignature,
                PassportData = contractor.PassportData,
                EmailRecipient = contractor.EmailRecipient,
                WithoutClosingDocuments = contractor.WithoutClosingDocuments,
            };
            // Overwrites the server's ShortName, copied above, with the value GetShortName
            // computes from the populated contractor, so the stored short name is derived locally
            // on this path.
            result.ShortName = result.GetShortName();
            // Runs after every field, including the recomputed ShortName, has been set, so the
            // search index is built from the final state of the object.
            result.SetSearchIndex();
            // Returned only after indexing, so callers of this method never receive an unindexed
            // contractor.
            return result;
        }

        /// <summary>
        /// Follows the same pattern as the reminder: DocumentId in the initializer, identity fields
        /// from the helper.
        /// </summary>
        public static SentDocument ToLocal(MobileSentDocument document)
        {
            return new SentDocument
            {
                DocumentId = document.DocumentId,
            }.MobileOrganizationEntityToLocal(document);
        }

        /// <summary>
        /// Revision becomes RemoteRevision and Updated becomes RemoteUpdated. LocalUpdated is set
        /// to 0 on every conversion, so the new object starts with no local-update value of its
        /// own. Images are copied into a new List via ToList, so later edits to the local list do
        /// not touch the contract's collection. AcceptanceTypeTitle, Employee and
        /// WasMarkedAsExpired are taken in but are not sent back by ToMobile(Document).
        /// </summary>
        public static Document ToLocal(this MobileDocument document)
        {
            return new Document
            {
                Id = document.Id,
                Deleted = document.Deleted,
                RemoteRevision = document.Revision,
                Created = document.Created,
                OrganizationId = document.OrganizationId,
                DocumentImages = document.DocumentImages.EmptyIfNull().Select(x => x).ToList(),
                Number = document.Number,
                Date = document.Date,
                Type = document.Type,
                Status = document.Status,
                ContractorId = document.ContractorId,
                Comment = document.Comment,
                Title = document.Title,
                DealId = document.DealId,
                BankAccountId = document.BankAccountId,
                ContractorBankAccountId = document.ContractorBankAccountId,
                WithNds = document.WithNds,
                RemoteUpdated = document.Updated,
                LocalUpdated = 0,
                ConsigneeId = document.ConsigneeId,
                ConsigneeBankAccountId = document.ConsigneeBankAccountId,
                PaymentDocumentNumber = document.PaymentDocumentNumber,
                PaymentDocumentDate = document.PaymentDocumentDate,
                FromContractor = document.FromContractor,
                WithFacture = document.WithFacture,
                WithDiscount = document.WithDiscount,
                IsPriceWithNds = document.IsSumWithNdsView,
                PrincipalId = document.PrincipalId,
                WriteOffTypeTitle = document.WriteOffTypeTitle,
                NdsOperationType = document.NdsOperationType,
                SellerInvoiceNumber = document.SellerInvoiceNumber,
                CustomTemplateId = document.CustomTemplateId,
                CustomPlaceholders = document.CustomPlaceholders,
                AcceptanceTypeTitle = document.AcceptanceTypeTitle,
                Employee = document.Employee,
                ExpirationDate = document.ExpirationDate,
                WasMarkedAsExpired = document.WasMarkedAsExpired,
                StateContractIdentifier = document.StateContractIdentifier,
                SimplifiedDocumentStatus = document.SimplifiedDocumentStatus,
                ReasonDate = document.ReasonDate,
                WithRnpt = document.WithRnpt
            };
        }

        /// <summary>
        /// Besides the field copy, UnitNameSearchIndex is derived as the unit name lower-cased with
        /// the invariant culture, so it does not depend on device locale. For example, a unit "KG"
        /// is indexed as "kg". UnitName passes through EmptyIfNull first because ToLowerInvariant
        /// would throw on a null string.
        /// </summary>
        public static DocumentItem ToLocal(this MobileDocumentItem document)
        {
            return new DocumentItem
            {
                Id = document.Id,
                Deleted = document.Deleted,
                RemoteRevision = document.Revision,
                Created = document.Created,
                OrganizationId = document.OrganizationId,
                ProductName = document.ProductName,
                Sum = document.Sum,
                DocumentId = document.DocumentId,
                Position = document.Position,
                Updated = document.Updated,
                UnitName = document.UnitName,
                Quantity = document.Quantity,
                Price = document.Price,
                NdsRate = document.NdsRate,
                Discount = document.Discount,
                ProductType = document.ProductType,
                UnitNameSearchIndex = document.UnitName.EmptyIfNull().ToLowerInvariant(),
                Rnpt = document.Rnpt
            };
        }

        /// <summary>
        /// Inverse of ToMobile(Deal), with Revision stored back into RemoteRevision.
        /// </summary>
        public static Deal ToLocal(MobileDeal deal)
        {
            return new Deal
            {
                Id = deal.Id,
                Deleted = deal.Deleted,
                RemoteRevision = deal.Revision,
                Created = deal.Created,
                OrganizationId = deal.OrganizationId,
                Name = deal.Name,
                Comment = deal.Comment,
                ContractorId = deal.ContractorId,
                Status = deal.Status,
                Incoming = deal.Incoming,
                CreatedAutomatically = deal.CreatedAutomatically,
            };
        }

        /// <summary>
        /// Inverse of ToMobile(KdrLine), with Updated stored as RemoteUpdated. BankNameDative is
        /// kept locally even though it is not sent back.
        /// </summary>
        public static KdrLine ToLocal(MobilePayment kdrLine)
        {
            return new KdrLine
            {
                Id = kdrLine.Id,
                Deleted = kdrLine.Deleted,
                RemoteRevision = kdrLine.Revision,
                Created = kdrLine.Created,
                OrganizationId = kdrLine.OrganizationId,
                KdrDocumentTypeCode = kdrLine.KdrDocumentTypeCode,
                OperationTypeDescription = kdrLine.OperationTypeDescription,
                FormOfMoney = kdrLine.FormOfMoney,
                IsCredit = kdrLine.IsCredit,
                DocumentNumber = kdrLine.DocumentNumber,
                Date = kdrLine.Date,
                Sum = kdrLine.Sum,
                RemoteUpdated = kdrLine.Updated,
                Description = kdrLine.Description,
                OtherTypeContractorName = kdrLine.OtherTypeContractorName,
                ContractorId = kdrLine.ContractorId,
                BankAccountId = kdrLine.BankAccountId,
                ContractorBankAccountId = kdrLine.ContractorBankAccountId,
                TaxSum = kdrLine.TaxSum,
                OperationTypeCode = kdrLine.OperationTypeCode,
                FromBankIntegration = kdrLine.FromBankIntegration,
                FromCashIntegration = kdrLine.FromCashIntegration,
                BankNameDative = kdrLine.BankNameDative,
                Appendix = kdrLine.Appendix,
                CanGetRelations = kdrLine.CanGetRelations,
                CurrencyCharCode = kdrLine.CurrencyCharCode,
                TaxType = kdrLine.TaxType,
                ContributionSubtype = kdrLine.ContributionSubtype,
                PenaltyType = kdrLine.PenaltyType,
                TaxScheme = kdrLine.TaxScheme,
                FeeSum = kdrLine.FeeSum,
                ContributionYear = kdrLine.ContributionYear
            };
        }

        /// <summary>
        /// Copies scalar fields in the initializer; the account number and bank details are filled
        /// afterwards from the nested contract objects.
        /// </summary>
        public static BankAccount ToLocal(MobileBankAccount mobileBankAccount)
        {
            var bankAccount = new BankAccount
            {
                ConnectedWithAlfa = mobileBankAccount.ConnectedWithAlfa,
                Id = mobileBankAccount.Id,
                Deleted = mobileBankAccount.Deleted,
                RemoteRevision = mobileBankAccount.Revision,
                Created = mobileBankAccount.Created,
                Updated = mobileBankAccount.Updated,
                OrganizationId = mobileBankAccount.OrganizationId,
                IsDefault = mobileBankAccount.IsDefault,
                Comment = mobileBankAccount.Comment,
                Closed = mobileBankAccount.Closed,
                CurrencyCharCode = mobileBankAccount.CurrencyCharCode,
                Type = mobileBankAccount.Type,
                AutomationType = mobileBankAccount.AutomationType,
                PaymentsTaxScheme = mobileBankAccount.PaymentTaxScheme,
                TransitAccountId = mobileBankAccount.TransitAccountId,
                IntegrationState = mobileBankAccount.IntegrationState
            };
            // The nested Account may be absent. When it is, AccountNumber, Bik, BankName and
            // CorrAccount stay as BankAccount initializes them.
            var account = mobileBankAccount.Account;
            // Checked before any nested read, so contracts without account details still convert.
            if (account != null)
            {
                bankAccount.AccountNumber = account.Account;
                // BankInfo is not null-checked, so any incoming account that has Account must also
                // have BankInfo, or this line throws a NullReferenceException.
                bankAccount.Bik = account.BankInfo.Bik;
                bankAccount.BankName = account.BankInfo.Name;
                bankAccount.CorrAccount = account.BankInfo.CorrAccount;
            }
            return bankAccount;
        }

        /// <summary>
        /// Reads fewer fields than ToMobile(ContractorBankAccount) sends: Updated, Type and the tax
        /// scheme are not taken from the contract here.
        /// </summary>
        public static ContractorBankAccount ToLocal(MobileContractorBankAccount document)
        {
            var contractorBank = new ContractorBankAccount
            {
                Id = document.Id,
                Deleted = document.Deleted,
                RemoteRevision = document.Revision,
                Created = document.Created,
                OrganizationId = document.OrganizationId,
                IsDefault = document.IsDefault,
                Comment = document.Comment,
                Closed = document.Closed,
                ContractorId = document.ContractorId
            };
            // Uses the same optional nesting as the organization's account: a null Account leaves
            // the four number and bank fields unset.
            var account = document.Account;
            if (account != null)
            {
                contractorBank.AccountNumber = account.Account;
                // As in the other account conversion, BankInfo must be present whenever Account
                // is.
                contractorBank.Bik = account.BankInfo.Bik;
                contractorBank.BankName = account.BankInfo.Name;
                contractorBank.CorrAccount = account.BankInfo.CorrAccount;
            }
            return contractorBank;
        }

        /// <summary>
        /// The document id, sent date and status caption are type-specific; the remaining fields
        /// are filled by the helper.
        /// </summary>
        public static DocumentDiadocStatus ToLocal(MobileDocumentDiadocStatus result)
        {
            return new DocumentDiadocStatus
            {
                DocumentId = result.DocumentId,
                SentDate = result.SentDate,
                StatusCaption = result.StatusCaption
            }.MobileOrganizationEntityToLocal(result);
        }

        /// <summary>
        /// Unlike the outbound direction, Deleted and OrganizationId are read here, so a relation
        /// the server marks deleted is stored with that flag.
        /// </summary>
        public static PaymentBillRelation ToLocal(MobilePaymentBillRelation document)
        {
            return new PaymentBillRelation
            {
                Id = document.Id,
                Deleted = document.Deleted,
                RemoteRevision = document.Revision,
                Created = document.Created,
                OrganizationId = document.OrganizationId,
                PaymentId = document.PaymentId,
                BillId = document.BillId,
                UsedSum = document.UsedSum
            };
        }

        /// <summary>
        /// Field-for-field inverse of ToMobile(GroupMapping), with Revision stored as
        /// RemoteRevision.
        /// </summary>
        public static GroupMapping ToLocal(MobileGroupMapping document)
        {
            return new GroupMapping
            {
                Id = document.Id,
                Deleted = document.Deleted,
                RemoteRevision = document.Revision,
                Created = document.Created,
                OrganizationId = document.OrganizationId,
                Type = document.Type,
                GroupId = document.GroupId,
                EntityId = document.EntityId
            };
        }

        /// <summary>
        /// Field-for-field inverse of ToMobile(Group).
        /// </summary>
        public static Group ToLocal(MobileGroup document)
        {
            return new Group
            {
                Id = document.Id,
                Deleted = document.Deleted,
                RemoteRevision = document.Revision,
                Created = document.Created,
                OrganizationId = document.OrganizationId,
                Name = document.Name,
                Type = document.Type
            };
        }

        /// <summary>
        /// Generates identity fields instead of copying them: a new Guid on each call, Deleted
        /// false, RemoteRevision 0, and Created taken from DateTimeHelpers.Now at conversion time.
        /// Converting the same MobileTask twice therefore yields two tasks with different ids.
        /// </summary>
        public static ReportingTask ToLocal(this MobileTask document)
        {
            // Caption is passed through EmptyIfNull and ConvertHtmlNonBreakSpaceToText. Then every
            // pair of spaces is replaced with one in a single left-to-right pass. A run of three
            // spaces becomes two, and a run of four also becomes two, so longer runs are shortened
            // but not always collapsed to one.
            return new ReportingTask
            {
                Completed = document.Completed,
                CompletionDate = document.CompletionDate,
                ReportStatus = document.ReportStatus,
                ReportingMode = document.ReportingMode,
                ReportStatusDescription = document.ReportStatusDescription,
                Expired = document.Expired,
                Type = document.Type,
                Url = document.Url,
                Future = document.Future,
                Caption = document.Caption.EmptyIfNull().ConvertHtmlNonBreakSpaceToText().Replace("  ", " "),
                Authority = document.Authority,
                Identity = document.Identity,
                Id = Guid.NewGuid(),
                ReportingPeriod = document.ReportingPeriod,
                OrganizationId = document.OrganizationId,
                Deleted = false,
                RemoteRevision = 0,
                Created = DateTimeHelpers.Now,
                DeliveryPeriod = document.DeliveryPeriod,
            };
        }

        /// <summary>
        /// Outbound mirror of ToLocal(MobileGroupMapping), sending RemoteRevision as Revision.
        /// </summary>
        public static MobileGroupMapping ToMobile(GroupMapping groupMapping)
        {
            return new MobileGroupMapping
            {
                Id = groupMapping.Id,
                Deleted = groupMapping.Deleted,
                Revision = groupMapping.RemoteRevision,
                Created = groupMapping.Created,
                OrganizationId = groupMapping.OrganizationId,
                Type = groupMapping.Type,
                GroupId = groupMapping.GroupId,
                EntityId = groupMapping.EntityId
            };
        }

        /// <summary>
        /// Outbound mirror of ToLocal(MobileGroup), sending RemoteRevision as Revision.
        /// </summary>
        public static MobileGroup ToMobile(Group group)
        {
            return new MobileGroup
            {
                Id = group.Id,
                Deleted = group.Deleted,
                Revision = group.RemoteRevision,
                Created = group.Created,
                OrganizationId = group.OrganizationId,
                Name = group.Name,
                Type = group.Type
            };
        }

        /// <summary>
        /// Inbound only; template metadata and placeholders are copied, and Revision is stored as
        /// RemoteRevision.
        /// </summary>
        public static DocumentTemplate ToLocal(MobileDocumentTemplate template)
        {
            return new DocumentTemplate
            {
                Id = template.Id,
                Deleted = template.Deleted,
                Created = template.Created,
                OrganizationId = template.OrganizationId,
                RemoteRevision = template.Revision,
                Name = template.Name,
                DocumentType = template.DocumentType,
                Hidden = template.Hidden,
                LegalForm = template.LegalForm,
                TemplateType = template.TemplateType,
                WithFacture = template.WithFacture,
                CustomPlaceholders = template.CustomPlaceholders
            };
        }

        /// <summary>
        /// OrganizationId comes from the organizationId argument rather than the contract. Id,
        /// Deleted, Created and the revision are not assigned here, so their values are left to the
        /// caller.
        /// </summary>
        public static RegionUsnData ToLocal(MobileRegionUsnData mobileRegionUsnData, Guid organizationId)
        {
            return new RegionUsnData
            {
                IsTaxHolidaysAreAllowed = mobileRegionUsnData.IsTaxHolidaysAreAllowed,
                Usn6 = mobileRegionUsnData.Usn6,
                Usn6Min = mobileRegionUsnData.Usn6Min,
                Usn6Max = mobileRegionUsnData.Usn6Max,
                Usn15 = mobileRegionUsnData.Usn15,
                Usn15Max = mobileRegionUsnData.Usn15Max,
                Usn15Min = mobileRegionUsnData.Usn15Min,
                OrganizationId = organizationId,
                Year = mobileRegionUsnData.Year
            };
        }

        /// <summary>
        /// Keeps the contract's Contractor, Document and DocumentItems values as given, starts
        /// LocalUpdated at 0, and then chains the identity fields in from the result.
        /// </summary>
        public static RecognizedDocument ToLocal(MobileDocumentRecognitionResult result)
        {
            var document = new RecognizedDocument
            {
                Contractor = result.Contractor,
                Document = result.Document,
                DocumentItems = result.DocumentItems,
                Info = result.Info,
                Sum = result.Sum,
                LocalUpdated = 0
            };
            // The helper overwrites Id, Deleted, Created, OrganizationId and RemoteRevision on
            // this same instance and returns it, so this returns the fully populated object.
            return document.MobileOrganizationEntityToLocal(result);
        }

        /// <summary>
        /// ChosenOne sets OrganizationId itself in the initializer, because EntityToLocal copies
        /// the identity fields without touching OrganizationId.
        /// </summary>
        public static ChosenOne ToLocal(MobileChosenOne data)
        {
            var local = new ChosenOne
            {
                Key = data.Key,
                Value = data.Value,
                AbonentId = data.AbonentId,
                OrganizationId = data.OrganizationId,
                UserId = data.UserId
            };
            // Returns the same ChosenOne after Id, Deleted, Created and RemoteRevision are added.
            return local.EntityToLocal(data);
        }

        /// <summary>
        /// A key-value option whose identity comes from EntityToLocal; no organization id is
        /// assigned.
        /// </summary>
        public static ServerApplicationOption ToLocal(MobileKeyValueApplicationOption data)
        {
            var local = new ServerApplicationOption
            {
                Key = data.Key,
                Value = data.Value,
            };
            return local.EntityToLocal(data);
        }

        /// <summary>
        /// Extension method that sends a planned payment out. BudgetPlannedPaymentInfo is not sent.
        /// </summary>
        public static MobilePlannedPayment ToMobile(this PlannedPayment data)
        {
            return new MobilePlannedPayment
            {
                Id = data.Id,
                Deleted = data.Deleted,
                Revision = data.RemoteRevision,
                Created = data.Created,
                OrganizationId = data.OrganizationId,
                ContractorId = data.ContractorId,
                ContractorBankAccountId = data.ContractorBankAccountId,
                BankAccountId = data.BankAccountId,
                Sum = data.Sum,
                TaxSum = data.TaxSum,
                Purpose = data.Purpose,
                OperationTypeCode = data.OperationTypeCode,
                Priority = data.Priority,
                Date = data.Date,
                Status = data.Status,
                KDRLineId = data.KDRLineId,
                PaymentNumber = data.PaymentNumber,
                NdsRate = data.NdsRate,
                Kbk = data.Kbk,
                PlannedPaymentType = data.PlannedPaymentType,
                Frozen = data.Frozen,
                FrozenSum = data.FrozenSum,
                FrozenTax = data.FrozenTax,
            };
        }

        /// <summary>
        /// The contract's BudgetPlannedPaymentInfoView is stored as BudgetPlannedPaymentInfo, and
        /// the identity fields come from MobileOrganizationEntityToLocal after the initializer.
        /// </summary>
        public static PlannedPayment ToLocal(MobilePlannedPayment data)
        {
            return new PlannedPayment
            {
                ContractorId = data.ContractorId,
                ContractorBankAccountId = data.ContractorBankAccountId,
                BankAccountId = data.BankAccountId,
                Sum = data.Sum,
                TaxSum = data.TaxSum,
                Purpose = data.Purpose,
                OperationTypeCode = data.OperationTypeCode,
                Priority = data.Priority,
                Date = data.Date,
                Status = data.Status,
                KDRLineId = data.KDRLineId,
                PaymentNumber = data.PaymentNumber,
                NdsRate = data.NdsRate,
                Kbk = data.Kbk,
                BudgetPlannedPaymentInfo = data.BudgetPlannedPaymentInfoView,
                PlannedPaymentType = data.PlannedPaymentType,
                Frozen = data.Frozen,
                FrozenSum = data.FrozenSum,
                FrozenTax = data.FrozenTax
            }.MobileOrganizationEntityToLocal(data);
        }

        /// <summary>
        /// LetterAttachments are stored as Attachments after EmptyIfNull and ToArray, which gives
        /// the letter its own array. Identity fields are chained in afterwards.
        /// </summary>
        public static Letter ToLocal(MobileLetter mobileLetter)
        {
            return new Letter
            {
                Subject = mobileLetter.Subject,
                Date = mobileLetter.Date,
                Text = mobileLetter.Text,
                FundName = mobileLetter.FundName,
                FundType = mobileLetter.FundType,
                Status = mobileLetter.Status,
                Comment = mobileLetter.Comment,
                Read = mobileLetter.Read,
                ReplyTo = mobileLetter.ReplyTo,
                IsIncoming = mobileLetter.IsIncoming,
                IsDemand = mobileLetter.IsDemand,
                DeclineReason = mobileLetter.DeclineReason,
                IsEncrypted = mobileLetter.IsEncrypted,
                Attachments = mobileLetter.LetterAttachments.EmptyIfNull().ToArray()
            }.MobileOrganizationEntityToLocal(mobileLetter);
        }

        /// <summary>
        /// Assigns identity explicitly rather than through a helper, and sends Attachments back
        /// under the name LetterAttachments.
        /// </summary>
        public static MobileLetter ToMobile(Letter letter)
        {
            return new MobileLetter
            {
                Id = letter.Id,
                Deleted = letter.Deleted,
                Revision = letter.RemoteRevision,
                Created = letter.Created,
                OrganizationId = letter.OrganizationId,
                Subject = letter.Subject,
                Date = letter.Date,
                Text = letter.Text,
                FundName = letter.FundName,
                FundType = letter.FundType,
                Status = letter.Status,
                Comment = letter.Comment,
                Read = letter.Read,
                ReplyTo = letter.ReplyTo,
                IsIncoming = letter.IsIncoming,
                IsDemand = letter.IsDemand,
                IsEncrypted = letter.IsEncrypted,
                DeclineReason = letter.DeclineReason,
                LetterAttachments = letter.Attachments.EmptyIfNull().ToArray()
            };
        }

        /// <summary>
        /// User-level state with no organization id, so EntityToLocal supplies Id, Deleted, Created
        /// and RemoteRevision.
        /// </summary>
        public static WhatsNewItemState ToLocal(MobileWhatsNewItemState mobileWhatsNewItemState)
        {
            return new WhatsNewItemState
            {
                UserId = mobileWhatsNewItemState.UserId,
                IsRead = mobileWhatsNewItemState.IsRead,
                WhatsNewId = mobileWhatsNewItemState.WhatsNewId
            }.EntityToLocal(mobileWhatsNewItemState);
        }

        /// <summary>
        /// Extension-method mirror of the inbound conversion, sending RemoteRevision as Revision.
        /// </summary>
        public static MobileWhatsNewItemState ToMobile(this WhatsNewItemState whatsNewItemState)
        {
            return new MobileWhatsNewItemState
            {
                Id = whatsNewItemState.Id,
                UserId = whatsNewItemState.UserId,
                Created = whatsNewItemState.Created,
                Deleted = whatsNewItemState.Deleted,
                IsRead = whatsNewItemState.IsRead,
                Revision = whatsNewItemState.RemoteRevision,
                WhatsNewId = whatsNewItemState.WhatsNewId
            };
        }

        /// <summary>
        /// Converts the offer and each tariff through ToLocal(MobileTariff). The null-conditional
        /// on Tariffs short-circuits the rest of the chain, so a null list gives a null array, not
        /// an empty one. The two description lists do always go through EmptyIfNull and ToArray.
        /// </summary>
        public static Offer ToLocal(MobileOffer mobileOffer)
        {
            var offer = new Offer
            {
                TariffName = mobileOffer.TariffName,
                FeatureDescriptionList = mobileOffer.FeatureDescriptionList.EmptyIfNull().ToArray(),
                OnlyWebFeatureDescriptionList = mobileOffer.OnlyWebFeatureDescriptionList.EmptyIfNull().ToArray(),
                ShortDescription = mobileOffer.ShortDescription,
                Tariffs = mobileOffer.Tariffs?.Select(x => ToLocal(x)).EmptyIfNull().ToArray(),
            };
            // The ?. keeps the null case from throwing, since a null Length compared with 0 is
            // false. For three tariffs, only the third gets IsLast = true. The flag is set on the
            // freshly built local tariff, not on the contract.
            if (offer.Tariffs?.Length > 0)
                offer.Tariffs.Last().IsLast = true;
            // Returned after the flag pass, so callers see IsLast already set.
            return offer;
        }

        /// <summary>
        /// Outbound mirror of the offer conversion. A null Tariffs again yields null, and each
        /// tariff goes through ToMobile(Tariff), which does not copy IsLast.
        /// </summary>
        public static MobileOffer ToMobile(Offer offer)
        {
            return new MobileOffer
            {
                TariffName = offer.TariffName,
                FeatureDescriptionList = offer.FeatureDescriptionList.EmptyIfNull().ToArray(),
                OnlyWebFeatureDescriptionList = offer.OnlyWebFeatureDescriptionList.EmptyIfNull().ToArray(),
                ShortDescription = offer.ShortDescription,
                Tariffs = offer.Tariffs?.Select(x => ToMobile(x)).EmptyIfNull().ToArray(),
            };
        }

        /// <summary>
        /// Copies the product id, level and period. IsLast is left for ToLocal(MobileOffer) to set
        /// on the last element.
        /// </summary>
        public static Tariff ToLocal(MobileTariff mobileTariff)
        {
            return new Tariff
            {
                AppStoreProductId = mobileTariff.AppStoreProductId,
                TariffLevel = mobileTariff.TariffLevel,
                TariffPeriod = mobileTariff.TariffPeriod
            };
        }

        /// <summary>
        /// Copies the same three fields back.
        /// </summary>
        public static MobileTariff ToMobile(Tariff tariff)
        {
            return new MobileTariff
            {
                AppStoreProductId = tariff.AppStoreProductId,
                TariffLevel = tariff.TariffLevel,
                TariffPeriod = tariff.TariffPeriod
            };
        }

        /// <summary>
        /// Shared tail of several ToLocal methods. It copies the five fields common to
        /// organization-scoped entities onto an object the caller has already created, then returns
        /// that same instance so it can be chained right after an object initializer. Because it
        /// runs after the initializer, any of these five fields set there would be overwritten.
        /// </summary>
        static T MobileOrganizationEntityToLocal<T>(this T item, MobileOrganizationEntity organizationEntity)
            where T : OrganizationEntity, new()
        {
            item.Id = organizationEntity.Id;
            item.Deleted = organizationEntity.Deleted;
            item.Created = organizationEntity.Created;
            item.OrganizationId = organizationEntity.OrganizationId;
            // The server's Revision becomes RemoteRevision, the same mapping the explicit
            // conversions use.
            item.RemoteRevision = organizationEntity.Revision;

            // Returning item itself, not a copy, lets a caller write new T { ...
            // }.MobileOrganizationEntityToLocal(x) as one expression.
            return item;
        }

        /// <summary>
        /// Same idea for entities without an organization id: four fields are copied and
        /// OrganizationId is left untouched, which is why ChosenOne sets it in its own initializer.
        /// </summary>
        static T EntityToLocal<T>(this T item, MobileEntity organizationEntity)
            where T : Entity, new()
        {
            item.Id = organizationEntity.Id;
            item.Deleted = organizationEntity.Deleted;
            item.Created = organizationEntity.Created;
            // Applies the same Revision-to-RemoteRevision mapping as the organization-scoped
            // helper.
            item.RemoteRevision = organizationEntity.Revision;

            return item;
        }

    }
}
