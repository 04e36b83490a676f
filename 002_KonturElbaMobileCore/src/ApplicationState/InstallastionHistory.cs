/*
 * Keeps install-wide flags and counters that survive across sessions, stored in the application
 * key-value storage under fixed keys. It also works out the free-document limit from two sources:
 * a local per-organization counter and the organization's server-side document count. UserLoggedIn
 * marks the install as having had a real user, records the login and sends a logging event. Before
 * that first login, FreeDocumentLimitReachedBeforeLogin can report the limit as reached.
 */
using System;

using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
  public class InstallastionHistory : IInstallationHistory
  {
    private const string isNotDummyUserKey = "isNotDummyUser";
    private const string lastAccessLoginKey = "lastAccessLogin";
    private const string demoModeKey = "demoMode";
    private const string databaseVersionKey = "databaseVersion";
    private const string requirePinCodeSetOnNextLogin = "requirePinCodeSetOnNextLogin";
    /// <summary>
    /// Number of documents allowed before the free limit counts as reached; the check uses
    /// greater-than-or-equal.
    /// </summary>
    private const long FreeLimit = 5;

    private readonly IApplicationKeyValueStorage applicationKeyValueStorage;
    private readonly OrganizationRepository organizationRepository;
    private readonly ILogInformationService logInformationService;
    private readonly CurrentOrganizationLocalInfoRepository currentOrganizationLocalInfoRepository;

    public InstallastionHistory(IApplicationKeyValueStorage applicationKeyValueStorage, 
      OrganizationRepository organizationRepository, 
      ILogInformationService logInformationService, 
      CurrentOrganizationLocalInfoRepository currentOrganizationLocalInfoRepository)
    {
      this.applicationKeyValueStorage = applicationKeyValueStorage;
      this.organizationRepository = organizationRepository;
      this.logInformationService = logInformationService;
      this.currentOrganizationLocalInfoRepository = currentOrganizationLocalInfoRepository;
    }
    
    public void DocumentCreated()
    {
      // The local info object is used without a null check, so the repository must return one
      // here.
      var organizationLocalInfo = currentOrganizationLocalInfoRepository.GetLocalInfo();
      organizationLocalInfo.LocalDocumentCreatedCounter = organizationLocalInfo.LocalDocumentCreatedCounter + 1;
      currentOrganizationLocalInfoRepository.Save(organizationLocalInfo);
    }

    public void UserLoggedIn(string login)
    {
      // Nothing in this class sets this flag back to false, so LoggedInAtLeastOnce stays true once
      // any login has happened.
      applicationKeyValueStorage.Save(isNotDummyUserKey, true);

      LastAccessLogin = login;
      logInformationService.SendInfo(MobileInformationEventType.UserLoggedIn);
    }

    /// <summary>
    /// True only while no login has ever happened on this install and the limit is already reached.
    /// </summary>
    public bool FreeDocumentLimitReachedBeforeLogin => !LoggedInAtLeastOnce && FreeDocumentLimitReached;
    public bool FreeDocumentLimitReached => GetCreatedDocumentsCount() >= FreeLimit;

    public string LastAccessLogin
    {
      get { return applicationKeyValueStorage.GetStringOrNull(lastAccessLoginKey); }
      set { applicationKeyValueStorage.Save(lastAccessLoginKey, value); }
    }

    public long DatabaseVersion
    {
      // A version that was never saved reads as 1.
      get { return applicationKeyValueStorage.GetNullableLong(databaseVersionKey) ?? 1; }
      set { applicationKeyValueStorage.Save(databaseVersionKey, value); }
    }
    
    public bool LoggedInAtLeastOnce => applicationKeyValueStorage.GetBoolOrFalse(isNotDummyUserKey);

    public bool DemoMode
    {
      get { return applicationKeyValueStorage.GetBoolOrFalse(demoModeKey); }
      set { applicationKeyValueStorage.Save(demoModeKey, value); }
    }

    public bool RequirePinCodeSetOnNextLogin
    {
      get { return applicationKeyValueStorage.GetBoolOrFalse(requirePinCodeSetOnNextLogin); }
      set { applicationKeyValueStorage.Save(requirePinCodeSetOnNextLogin, value); }
    }

    private long GetCreatedDocumentsCount()
    {
      var organizationLocalInfo = currentOrganizationLocalInfoRepository.GetLocalInfo();
      var organization = organizationRepository.Get();
      // A missing local info or organization counts as zero documents.
      var local = organizationLocalInfo?.LocalDocumentCreatedCounter ?? 0;
      var mobileDocuments = organization?.DocumentsCountWithDeleted ?? 0;
      // The larger count wins, so documents deleted on the server still count. Example: local 3
      // and server 6 gives 6, which is at least 5, so the limit is reached.
      return Math.Max(local, mobileDocuments);
    }
  }
}
