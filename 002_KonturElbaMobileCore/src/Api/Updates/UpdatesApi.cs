/*
 * Fetches sync updates for an organization by streaming the server reply into a temporary file,
 * reporting download progress when possible. The file is then deserialized into a
 * MobileGetUpdatesResponse. The write stream and the response are closed before the file is
 * reopened for reading. The temporary file is disposed once deserialization finishes.
 */
#region

using System;
using System.IO;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Files;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Profiler;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;

#endregion

namespace Kontur.Elba.Mobile.Core.Api.Updates
{
    public class UpdatesApi : IUpdatesApi
    {
        private readonly IElbaEndpoint elba;
        private readonly ITemporaryFileProvider temporaryFileProvider;
        private readonly IProfiler profiler;

        public UpdatesApi(IElbaEndpoint elba, ITemporaryFileProvider temporaryFileProvider, IProfiler profiler)
        {
            this.elba = elba;
            this.temporaryFileProvider = temporaryFileProvider;
            this.profiler = profiler;
        }

        public async Task<MobileGetUpdatesResponse> GetUpdates(
            MobileGetUpdatesRequest request,
            ProgressPublisher progress,
            Guid organizationId)
        {
            using (var file = this.temporaryFileProvider.CreateFile())
            {
                using (var writeStream = file.Create())
                {
                    using (var updatesResponse = await elba.PostTo("MobileGetUpdates")
                                                           .WithJsonBody(request)
                                                           .WithOrganizationId(organizationId)
                                                           .GetResponseAsync()
                                                           .ConfigureAwait(false))
                    {
                        // Progress is reported only when X-Content-Length parses as a number and a
                        // progress publisher was given. Otherwise the copy runs with a null
                        // callback.
                        var hasProgress = TryGetContentLength(updatesResponse, out var contentLength) &&
                                          progress != null;

                        // The value passed to the callback is divided by the header length. For
                        // example, 500 of 2000 gives progress(0.25).
                        Action<double> publisher = hasProgress
                            ? downloaded => progress(downloaded / contentLength)
                            : null;

                        await (await updatesResponse.ReadContentAsStreamAsync()).CopyToAsync(writeStream, publisher)
                                                                                .ConfigureAwait(false);
                    }
                }

                // Deserialization is timed as its own profiler step, and the whole file is read
                // into one string before parsing.
                using (profiler.Step("Deserialize"))
                {
                    using (var stream = file.Open())
                        return JsonSerializer.Deserialize<MobileGetUpdatesResponse>(stream.ReadString());
                }
            }
        }

        /// <summary>
        /// Returns false with length 0 when the header is missing, empty or not a number.
        /// </summary>
        private static bool TryGetContentLength(ElbaHttpResponse response, out double length)
        {
            length = 0;

            if (!response.ContainsHeader("X-Content-Length"))
                return false;

            var header = response.GetHeader("X-Content-Length");

            if (string.IsNullOrEmpty(header))
                return false;

            return double.TryParse(header, out length);
        }
    }
}
