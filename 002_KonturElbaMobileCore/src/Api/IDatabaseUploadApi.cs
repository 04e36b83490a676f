/*
 * Uploads the local database as raw bytes, fetches the requested local-database action, and
 * reports that it was executed.
 */
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Infrastructure;

namespace Kontur.Elba.Mobile.Core.Api
{
    public interface IDatabaseUploadApi
    {
        Task UploadFile(byte[] databaseBytes);
        Task ActionExecuted();
        Task<LocalDatabaseAction> GetLocalDatabaseAction();
    }
}
