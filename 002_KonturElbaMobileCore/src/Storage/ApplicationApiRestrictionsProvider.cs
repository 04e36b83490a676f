/*
 * Decides whether a view model may be edited by comparing the application's API version with the
 * minimal versions the server reports for each restriction type. UpdateRestrictions caches the
 * latest restrictions and stores them as JSON in key-value storage. When nothing is cached,
 * TryGetRestrictions reads that stored copy back. CheckModelApiRestriction reads the type's
 * ViewModelApiRestrictionsAttribute once, remembers the result per type, and throws
 * ApiRestrictionsException when CanEdit reports that the version is too low. Both public methods
 * take the same lock, which covers the cached restrictions and the per-type dictionary.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;

namespace Kontur.Elba.Mobile.Core.Storage
{

    public class ApplicationApiRestrictionsProvider
    {
        /// <summary>
        /// Storage key under which the serialized restrictions are saved and read back.
        /// </summary>
        private const string RestrictionsKey = "restrictions";
        
        private readonly MobileApiVersion currentApplicationApiVersion;
        private readonly IApplicationKeyValueStorage applicationKeyValueStorage;

        /// <summary>
        /// Filled by UpdateRestrictions or lazily from storage; null means no restrictions are
        /// known yet.
        /// </summary>
        private MobileApiVersionRestrictions cachedRestrictions;
        private readonly object restrictionLock = new object();
        /// <summary>
        /// Per view-model type: the restriction type from its attribute, or null when no check
        /// applies.
        /// </summary>
        private readonly Dictionary<Type, RestrictionType?> CachedAttributyValues = new Dictionary<Type, RestrictionType?>();

        /// <summary>
        /// Each restriction type maps to the field that holds its minimal version; a type missing
        /// from this map makes CanEdit throw.
        /// </summary>
        private static readonly Dictionary<RestrictionType, Func<MobileApiVersionRestrictions, MobileApiVersion>> restrictionsKeys = 
            new Dictionary<RestrictionType, Func<MobileApiVersionRestrictions, MobileApiVersion>>()
            {
                //Нельзя редактировать при низкой минимальной версии API
                {RestrictionType.BankAccounts,  x => x.MinimalBankAccountsApiVersion},
                {RestrictionType.Contractors,  x => x.MinimalContractorsApiVersion},
                {RestrictionType.ContractorBankAccounts, x => x.MinimalContractorBankAccountsApiVersion},
                {RestrictionType.Documents,  x => x.MinimalDocumentsApiVersion},
                {RestrictionType.KdrLines, x => x.MinimalKdrLinesApiVersion},
                {RestrictionType.Chat, x => x.MinimalChatApiVersion},
                {RestrictionType.PlannedPayment, x => x.MinimalPlannedPaymentApiVersion}
            };

        public ApplicationApiRestrictionsProvider(ICurrentApiVersionProvider apiVersionProvider, IApplicationKeyValueStorage applicationKeyValueStorage)
        {
            // The version is read once at construction and used for every later comparison.
            this.currentApplicationApiVersion = apiVersionProvider.ApiVersion;
            this.applicationKeyValueStorage = applicationKeyValueStorage;
        }

        public void UpdateRestrictions(MobileApiVersionRestrictions restrictions)
        {
            lock (restrictionLock)
            {
                // A null argument leaves both the cache and the stored copy unchanged.
                if (restrictions == null) return;

                cachedRestrictions = restrictions;
                var restrictionsString = JsonSerializer.SerializeToString(restrictions);
                applicationKeyValueStorage.Save(RestrictionsKey, restrictionsString);
            }
        }

        public void CheckModelApiRestriction(Type viewModelType)
        {
            lock (restrictionLock)
            {
                RestrictionType? restricionType;
                // Types are cached even when the result is null, so reflection runs only once per
                // type.
                if (CachedAttributyValues.ContainsKey(viewModelType))
                    restricionType = CachedAttributyValues[viewModelType];
                else
                {
                    var attributeType = typeof(ViewModelApiRestrictionsAttribute);
                    var attribs = viewModelType.GetCustomAttributes(attributeType, true);
                    // Zero attributes, or more than one (inherited ones count because of the true
                    // flag), are treated as no restriction.
                    if (attribs.Length != 1)
                    {
                        CachedAttributyValues.Add(viewModelType, null);
                        return;
                    }

                    var apiRestricionAttribute = (ViewModelApiRestrictionsAttribute)attribs[0];
                    restricionType = apiRestricionAttribute.RestrictionType;
                    CachedAttributyValues.Add(viewModelType, restricionType);
                }
                // A null RestrictionType on the attribute also skips the check.
                if (restricionType != null && !CanEdit(restricionType.Value))
                {
                    throw new ApiRestrictionsException();
                }
            }
        }

        /// <summary>
        /// Если нельзя редактировать при минимальной версии API - возвращает false
        /// </summary>
        private bool CanEdit(RestrictionType restrictionType)
        {
            Func<MobileApiVersionRestrictions, MobileApiVersion> func;
            // An unmapped restriction type is treated as a programming error rather than silently
            // allowed.
            if (!restrictionsKeys.TryGetValue(restrictionType, out func))
                throw new OperationCanceledException(string.Format("{0} should define mapping for {1}", nameof(restrictionsKeys), restrictionType));
           
            var restrictions = TryGetRestrictions();
            // With no restrictions known, editing is allowed.
            if(restrictions == null)
                return true;

            var minApiVersion = func(restrictions);
            // An application version below the required minimum yields false; an equal or higher
            // version yields true.
            return currentApplicationApiVersion >= minApiVersion;
        }
        
        private MobileApiVersionRestrictions TryGetRestrictions()
        {
            // The cache is used first, so storage is read only until restrictions are loaded.
            if (cachedRestrictions != null)
                return cachedRestrictions;

            string resultString;
            if (!applicationKeyValueStorage.TryGet(RestrictionsKey, out resultString))
                return null;

            // A stored string that fails to deserialize counts as absent, so editing is allowed
            // and the next call tries storage again.
            try
            {
                cachedRestrictions = JsonSerializer.Deserialize<MobileApiVersionRestrictions>(resultString);
            }
            catch
            {
                cachedRestrictions = null;
            }
           
            return cachedRestrictions;
        }
    }
}
