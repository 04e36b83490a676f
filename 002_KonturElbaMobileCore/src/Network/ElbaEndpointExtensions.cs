/*
 * Adds a task's identity to an HttpRequestBuilder as query parameters. The obsolete form always
 * writes the same three parameters, task, year and month. The other form writes whatever
 * name/value pairs the identity carries.
 */
using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Network
{
    public static class ElbaEndpointExtensions
    {
        [Obsolete("Везде перейти на WithMobileTaskIdentity")]
        public static HttpRequestBuilder WithMobileTaskIdentityForMonth(this HttpRequestBuilder httpRequestBuilder, MobileTaskIdentity taskIdentity)
        {
            return httpRequestBuilder
                .WithQuery("task", taskIdentity.Name)
                .WithQuery("year", taskIdentity.Year.ToString())
                .WithQuery("month", taskIdentity.Month.ToString());
        }

        public static HttpRequestBuilder WithMobileTaskIdentity(this HttpRequestBuilder httpRequestBuilder, MobileTaskIdentity taskIdentity)
        {
            // A null identity or a null parts list adds nothing, and the builder comes back
            // unchanged.
            if (taskIdentity?.MobileTaskIdentityUrlParts != null)
            {
                foreach (var urlPart in taskIdentity.MobileTaskIdentityUrlParts)
                {
                    // Each WithQuery result is kept and used for the next part, so parts are added
                    // in the order the list yields them.
                    httpRequestBuilder = httpRequestBuilder
                        .WithQuery(urlPart.Name, urlPart.Value);
                }
            }

            return httpRequestBuilder;
        }
    }
}
