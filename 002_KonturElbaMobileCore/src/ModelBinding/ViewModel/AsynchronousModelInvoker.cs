/*
 * Starts a view model's asynchronous data load when its view appears and cancels the load when the
 * view disappears. The view context's property bag keeps an id for each context and a flag saying
 * a load was started. The id maps to a cancellation source in pendingOperations for as long as the
 * load runs. When the load completes, its action result is executed, and failures go to the
 * exceptions handler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.ModelBinding.ViewModel
{
    public class AsynchronousModelInvoker : IObserveViewWillAppear, IObserveViewDidDisappear
    {
        /// <summary>
        /// Keys into ViewContext.Properties. They are shared by the two observer methods and must
        /// not clash with keys used by other observers.
        /// </summary>
        const string contextId = "AsynchronousModelInvoker_ContextId";
        const string sawIt = "AsynchronousModelInvoker_SawIt";

        readonly ActionResultExecutor actionExecutor;
        readonly ISynchronizationContext synchronizationContext;
        readonly ExceptionsHandler exceptionsHandler;

        /// <summary>
        /// Holds only loads that are still running. The load's finally block or OnViewDidDisappear
        /// removes each entry.
        /// </summary>
        readonly Dictionary<Guid, CancellationTokenSource> pendingOperations =
            new Dictionary<Guid, CancellationTokenSource>();

        public AsynchronousModelInvoker(
            ActionResultExecutor actionExecutor,
            ISynchronizationContext synchronizationContext,
            ExceptionsHandler exceptionsHandler)
        {
            this.actionExecutor = actionExecutor;
            this.synchronizationContext = synchronizationContext;
            this.exceptionsHandler = exceptionsHandler;
        }

        public void OnViewWillAppear(ViewContext context)
        {
            // Loading starts on the first appearance of a context, and again after a disappearance
            // cancelled a running load. Other appearances return early and keep the stored id.
            if (context.Properties.GetOrDefault(sawIt) != null)
                return;

            var id = Guid.NewGuid();

            // The id is stored even for models without asynchronous loading, because
            // OnViewDidDisappear reads it unconditionally.
            context.Properties[contextId] = id;
            var model = context.Model;
            var asyncModel = model as IAsynchronousModel;

            if (asyncModel == null)
                return;

            var cancelationTokenSource = new CancellationTokenSource();
            pendingOperations[id] = cancelationTokenSource;

            synchronizationContext.Execute(async () =>
            {
                try
                {
                    // ConfigureAwait(false) keeps the rest of the lambda off the custom context,
                    // so the after hook is not rerun when the load completes.
                    IActionResult result = await asyncModel.LoadDataAsync(cancelationTokenSource.Token).ConfigureAwait(false);

                    if (result is GoToActionResult goToActionResult)
                        goToActionResult.ForceScreenOpening = true;

                    actionExecutor.Execute(result);
                }
                catch (OperationCanceledException e)
                {
                    // A load cancelled by a disappearance reaches the handler in the same way as
                    // any other failure.
                    exceptionsHandler.Handle(e);
                }
                catch (Exception e)
                {
                    exceptionsHandler.Handle(e);
                }
                finally
                {
                    pendingOperations.Remove(id);
                }
            },
            null,
            () => context.Binder.ScatterOnUiThread());

            context.Properties[sawIt] = true;
        }

        public void OnViewDidDisappear(ViewContext context)
        {
            // Expects OnViewWillAppear to have run for this context already, because the stored id
            // is read without a check.
            var id = (Guid)context.Properties[contextId];

            if (!pendingOperations.ContainsKey(id))
                return;

            pendingOperations[id].Cancel();
            pendingOperations.Remove(id);
            // Clearing the flag lets the next appearance start a fresh load, because the cancelled
            // one will never deliver its result.
            context.Properties[sawIt] = null;
        }
    }
}
