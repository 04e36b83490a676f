/*
 * Input to DocumentMissingRequisites: the organization and its bank accounts. Get tolerates a null
 * Organization, but the editing check does not.
 */
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class DocumentMissingRequisitesModel
    {
        public BankAccount[] Accounts { set; get; }

        public Organization Organization { set; get; }
    }
}
