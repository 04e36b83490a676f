/*
 * Saves letters and marks them as read through two POST endpoints under MobileLetter. Each request
 * is scoped by organization id and returns the HTTP task without awaiting it.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Letters;
using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Api.Letters
{
    public class LettersApi : ILettersApi
    {
        private readonly IElbaEndpoint elba;

        public LettersApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        /// <summary>
        /// The letter is converted to its mobile contract, and the letter's own OrganizationId is
        /// used as the scope.
        /// </summary>
        public Task Save(Letter letter)
        {
            return HttpHelpers.PostTo(elba, "MobileLetter/Save")
                              .WithOrganizationId(letter.OrganizationId)
                              .WithJsonBody(Converter.ToMobile(letter))
                              .ExecuteAsync();
        }

        /// <summary>
        /// Only the letter id is sent, so the caller must supply the matching organization id.
        /// </summary>
        public Task MarkAsRead(Guid letterId, Guid organizationId)
        {
            return HttpHelpers.PostTo(elba, "MobileLetter/MarkAsRead")
                              .WithOrganizationId(organizationId)
                              .WithQuery("id", letterId.ToString())
                              .ExecuteAsync();
        }
    }
}
