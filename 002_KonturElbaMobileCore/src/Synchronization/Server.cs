/*
 * Runs synchronization with the server one pass at a time. Push queues a command and starts a pass
 * it does not await, while Pull runs an awaited pass that also refreshes marketing content and
 * then dumps the local database. Both kinds of pass take the same one-slot semaphore and register
 * a background task. They then go through the organization ids, sending each one's queued outgoing
 * changes before downloading its incoming ones. WaitPullEnds and WaitForCompletion let callers
 * wait for a pass or for one queued command.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.Synchronization.Infrastructure;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.Synchronization
{
    public class Server : IServer
    {
        private readonly LocalDatabaseDumper databaseDumper;
        private readonly MarketingContentProvider marketingContentProvider;
        private readonly OutgouingChangesQueue outgoingChanges;
        private readonly IIncomingChanges incomingChanges;
        private readonly ExceptionsHandler exceptionsHandler;
        private readonly IBackgroundTask background;
        private readonly SynchronizationTimestamp synchronizationTimestamp;
        private readonly ILog log;
        private readonly OrganizationSelectionService organizationSelectionService;
        private readonly IOrganizationContext organizationContext;

        /// <summary>
        /// Admits one pass at a time, and Pull, DoPush and WaitPullEnds all wait on it. A Push made
        /// during a Pull is therefore sent only after the Pull releases it.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);

        public Server(
            OutgouingChangesQueue outgoingChanges,
            IIncomingChanges incomingChanges,
            ExceptionsHandler exceptionsHandler,
            IBackgroundTask background,
            SynchronizationTimestamp synchronizationTimestamp,
            ILog log,
            OrganizationSelectionService organizationSelectionService,
            IOrganizationContext organizationContext,
            LocalDatabaseDumper databaseDumper,
            MarketingContentProvider marketingContentProvider)
        {
            this.outgoingChanges = outgoingChanges;
            this.incomingChanges = incomingChanges;
            this.exceptionsHandler = exceptionsHandler;
            this.background = background;
            this.synchronizationTimestamp = synchronizationTimestamp;
            this.log = log;
            this.organizationSelectionService = organizationSelectionService;
            this.organizationContext = organizationContext;
            this.databaseDumper = databaseDumper;
            this.marketingContentProvider = marketingContentProvider;
        }

        /// <summary>
        /// Returns as soon as the command is queued, because the pass started by DoPush is not
        /// awaited; WaitForCompletion tells when this command has been sent.
        /// </summary>
        public void Push(ISynchronizationCommand command)
        {
            // The command itself fills the second placeholder, so its ToString is what gets
            // logged.
            log.Info("Enqueing command of type {0} with subject id {1}", command.GetType().Name, command);

            outgoingChanges.Enqueue(command);
            DoPush();
        }

        public async Task Pull(Api.Updates.ProgressPublisher progress = null)
        {
            await semaphore.WaitAsync();

            try
            {
                using (background.Register())
                {
                    var currentOrganizationId = organizationContext.GetOrDefault();
                    
                    foreach (var organizationId in await GetOrganizationsIds())
                    {
                        // Example: with current organization A, ids [A, B, C] and queued changes
                        // only for B, A and B are synced and C is skipped. With no current
                        // organization, only organizations with queued changes are synced.
                        if (!outgoingChanges.HaveAny(organizationId) && organizationId != currentOrganizationId)
                            continue;
                        
                        // Outgoing changes go first, so the download that follows already reflects
                        // them.
                        await outgoingChanges.Execute(organizationId);
                        await incomingChanges.Download(organizationId, progress);

                        await marketingContentProvider.ReloadDataIfNeed(true);
                        await marketingContentProvider.LoadSmallImages();
                    }
                }
            }
            finally
            {
                // The dump runs whether the loop succeeded or threw. Its own failure is only
                // logged, so an exception from the loop is what reaches the caller.
                try
                {
                    await databaseDumper.Execute();
                }
                catch (Exception e)
                {
                    log.Warning(nameof(IServer) + " -> " + nameof(Pull), e);
                }
                finally
                {
                    // The semaphore is released and the timestamp is set even after a failed pass
                    // or a failed dump.
                    semaphore.Release();
                    synchronizationTimestamp.SetSynchronized();
                }
            }
        }

        /// <summary>
        /// Push cannot await this async void method, so every exception is caught here and handed
        /// to exceptionsHandler. Unlike Pull, it reports no progress, reloads no marketing content
        /// and dumps no database.
        /// </summary>
        private async void DoPush()
        {
            await semaphore.WaitAsync();

            try
            {
                using (background.Register())
                {
                    var currentOrganizationId = organizationContext.GetOrDefault();
                    
                    foreach (var organizationId in await GetOrganizationsIds())
                    {
                        if (!outgoingChanges.HaveAny(organizationId) && organizationId != currentOrganizationId)
                            continue;
                        
                        await outgoingChanges.Execute(organizationId);
                        await incomingChanges.Download(organizationId);
                    }
                }
            }
            catch (Exception e)
            {
                exceptionsHandler.Handle(e);
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Reads the organization list on the thread pool. If the list is empty it falls back to
        /// the current organization alone, and if there is none it returns an empty array, so the
        /// pass does nothing.
        /// </summary>
        private Task<Guid[]> GetOrganizationsIds()
        {
            return Task.Run(() =>
            {
                var organizationsIds = organizationSelectionService.GetList().Select(x => x.Id).ToArray();

                if (!organizationsIds.Any())
                {
                    var currentOrganizationId = organizationContext.GetOrDefault();

                    if (currentOrganizationId != null)
                        organizationsIds = new[] { currentOrganizationId.Value };
                }

                return organizationsIds;
            });
        }

        public async Task WaitForCompletion(ISynchronizationCommand command, CancellationToken cancelation)
        {
            await outgoingChanges.WaitCompleted(command, cancelation);
        }

        /// <summary>
        /// Takes the semaphore and at once gives it back, so this completes after whichever pass
        /// holds it, Pull or DoPush, has finished. It does not stop a later pass from starting.
        /// </summary>
        public async Task WaitPullEnds()
        {
            await semaphore.WaitAsync();
            semaphore.Release();
        }
    }
}
