/*
 * Holds a bank account in its own table, linked to a single contractor through ContractorId.
 */
using System;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.DomainModel.Contractors
{
    [Table("ContractorBankAccount")]
    public class ContractorBankAccount : BankAccount
    {
        public Guid ContractorId { get; set; }
    }
}
