/*
 * Wraps the three server calls that move the local database between device and server. UploadFile
 * sends the database bytes as a file under a generated name. GetLocalDatabaseAction asks the
 * server what to do with the local database. ActionExecuted reports back after that action has
 * run. Every call goes through the shared IElbaEndpoint, so headers, cookies, retries and error
 * mapping are handled there.
 */
using System.Threading.Tasks;

using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Infrastructure;

namespace Kontur.Elba.Mobile.Core.Api
{
  public class DatabaseUploadApi : IDatabaseUploadApi
  {
    private readonly IElbaEndpoint elba;
    private readonly IAbonentContext abonentContext;
    private readonly UserSettingsRepository settingsRepository;
    private readonly MobilePlatform platform;

    public DatabaseUploadApi(IElbaEndpoint elba, IAbonentContext abonentContext, UserSettingsRepository settingsRepository, ICurrentPlatformDetector platformDetector)
    {
      this.elba = elba;
      this.abonentContext = abonentContext;
      this.settingsRepository = settingsRepository;
      // The platform is read once, at construction, and reused for every file name this instance
      // builds.
      this.platform = platformDetector.GetPlatform();
    }

    public Task UploadFile(byte[] databaseBytes)
    {
      // The file name is built again on each upload, so it carries the ids and time current at the
      // moment of that call.
      var file = new HttpFile(databaseBytes, GetDatabaseFileName());
      return elba.PostTo("MobileDatabaseUpload/UploadFile")
                 .WithFiles(file)
                 .ExecuteAsync();
    }

    public Task ActionExecuted()
    {
      return elba.PostTo("MobileDatabaseUpload/ActionExecuted")
                 .ExecuteAsync();
    }

    public Task<LocalDatabaseAction> GetLocalDatabaseAction()
    {
      return elba.Get("MobileDatabaseUpload/GetLocalDatabaseAction")
                 .ExecuteAsync<LocalDatabaseAction>();
    }

    private string GetDatabaseFileName()
    {
      var userId = settingsRepository.GetUserIdOrDefault();
      var abonentId = abonentContext.GetOrDefault();
      // A missing abonent id or user id is replaced with fixed placeholder text, so a name is
      // still built when either is unknown.
      var abonentIdText = abonentId?.ToString() ?? "[can_t_get_abonentId]";
      var userIdText = userId?.ToString() ?? "[can_t_get_userId]";

      // Resulting form:
      // database_dump_<platform>_a_<abonent>_u_<user>_<day>_<month>_<year>__<hour>_<minute>_<second>.db,
      // with the time taken from DateTimeHelpers.Now.
      return $"database_dump_{platform}_a_{abonentIdText}_u_{userIdText}_{Helpers.DateTimeHelpers.Now:dd_MM_yyyy__HH_mm_ss}.db";
    }
  }
}
