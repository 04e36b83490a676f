/*
 * Keeps the current authentication context in one slot of an injected call context and exposes its
 * parts through several narrow context interfaces. Every read fetches the stored
 * AuthenticationContext afresh and null-propagates, so before anything is stored each accessor
 * yields null instead of throwing.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    public class AmbientAuthenticationContext : IAbonentContext, IOrganizationContext, IApiContext, IUserContext, IAmbientContext
    {
        const string contextKey = "AmbientAuthenticationContext";

        readonly ICallContext callContext;

        public AmbientAuthenticationContext(ICallContext callContext)
        {
            this.callContext = callContext;
        }

        /// <summary>
        /// Explicit implementations give the same object three Guid? readers. Which ID comes back
        /// depends on the interface the caller holds; this one returns the abonent ID.
        /// </summary>
        Guid? IGenericContext<IAbonentContext>.GetOrDefault()
        {
            return Context()?.AbonentId;
        }

        public MobileUserType? GetUserType()
        {
            return Context()?.UserType;
        }

        Guid? IGenericContext<IOrganizationContext>.GetOrDefault()
        {
            return Context()?.OrganizationId;
        }

        public RememberToken? GetOrDefault()
        {
            return Context()?.RememberToken;
        }

        public AuthenticationContext Get()
        {
            return Context();
        }

        AuthenticationContext Context()
        {
            return callContext.GetOrDefault<AuthenticationContext>(contextKey);
        }

        /// <summary>
        /// Use and Change both overwrite the same single slot, so the latest call wins.
        /// </summary>
        public void Use(AuthenticationContext context)
        {
            callContext.Set(contextKey, context);
        }

        public void Change(AuthenticationContext context)
        {
            callContext.Set(contextKey, context);
        }

        Guid? IGenericContext<IUserContext>.GetOrDefault()
        {
            return Context()?.UserId;
        }
    }
}
