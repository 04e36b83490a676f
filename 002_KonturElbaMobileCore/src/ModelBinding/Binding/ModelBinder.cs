/*
 * Connects view controls to model values and turns control events into actions. Bind records a
 * two-way binding when the model path parses as a member accessor, and a one-way binding
 * otherwise. A two-way binding is also registered with the validator binder and subscribed to
 * control changes through the binding provider. Scatter pushes model values into all controls
 * inside a batch and then raises AfterScatter. Action handlers run the callback and execute its
 * result. Validation failures lead to full validation, and other exceptions go to the exceptions
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers.MemberAccessor;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Binding
{
    public class ModelBinder
    {
        private readonly List<IBinding> bindings = new List<IBinding>();
        private readonly ISynchronizationContext synchronizationContext;
        private readonly IUiThread uiThread;
        private readonly IBindingProvider bindingProvider;
        private readonly IBatch batch;
        private readonly ExceptionsHandler exceptionsHandler;
        private readonly ModelValidatorBinder modelValidatorBinder;
        private readonly ValidationAnalytics validationAnalytics;
        private readonly ILog log;
        private readonly ActionResultExecutor actionExecutor;
        public event Action AfterScatter;
        /// <summary>
        /// Set for the length of Scatter so that control-change callbacks, fired when Scatter
        /// writes control values, do not start a nested Scatter.
        /// </summary>
        private bool scatterInProgress;
        /// <summary>
        /// Static, so the count covers all binder instances. It rises in the constructor and falls
        /// in the finalizer, and is only written to the diagnostic log.
        /// </summary>
        private static int bindersCounter = 0;

        public ModelBinder(
                ActionResultExecutor actionExecutor,
                ISynchronizationContext synchronizationContext,
                IUiThread uiThread,
                IBindingProvider bindingProvider,
                IBatch batch,
                ExceptionsHandler exceptionsHandler,
                ModelValidatorBinder modelValidatorBinder,
                ValidationAnalytics validationAnalytics,
                ILog log)
        {
            this.actionExecutor = actionExecutor;
            this.synchronizationContext = synchronizationContext;
            this.uiThread = uiThread;
            this.bindingProvider = bindingProvider;
            this.batch = batch;
            this.exceptionsHandler = exceptionsHandler;
            this.modelValidatorBinder = modelValidatorBinder;
            this.validationAnalytics = validationAnalytics;
            this.log = log;
            DiagLog.Log($"Binders left: {++bindersCounter}");
        }

        ~ModelBinder()
        {
            DiagLog.Log($"Binder collected, bye. Binders left: {--bindersCounter}");
        }

        public void SetAllAsError() => modelValidatorBinder.SetAllAsError();

        public void ClearUIValidation() => modelValidatorBinder.ClearUIValidation();

        public void ValidateAll() => modelValidatorBinder.ValidateAll();

        /// <summary>
        /// Synchronous path: Scatter runs only after the callback and the result executor both
        /// succeed. Any exception skips it and goes to one of the handlers below.
        /// </summary>
        public void BindAction(Action<Action> subscribeAction, Func<IActionResult> callback)
        {
            subscribeAction(
                () =>
                {
                    try
                    {
                        var result = callback();
                        actionExecutor.Execute(result);
                        Scatter();
                    }
                    catch(ValidationException e)
                    {
                        validationAnalytics?.Send(e);
                        // Revalidating every rule lets the failing fields show their errors on the
                        // UI.
                        modelValidatorBinder.ValidateAll();
                    }
                    catch(Exception e)
                    {
                        exceptionsHandler.Handle(e);
                    }
                });
        }

        /// <summary>
        /// Asynchronous path: the callback is awaited inside synchronizationContext.Execute. No
        /// Scatter runs in the try block; ScatterOnUiThread is handed to that context as an
        /// argument, so the context decides when the refresh happens.
        /// </summary>
        public void BindAction(Action<Action> subscribeAction, Func<Task<IActionResult>> callback)
        {
            subscribeAction(
                () =>
                {
                    synchronizationContext.Execute(async () =>
                    {
                        try
                        {
                            var result = await callback();
                            actionExecutor.Execute(result);
                        }
                        catch(ValidationException validationException)
                        {
                            validationAnalytics.Send(validationException);
                            modelValidatorBinder.ValidateAll();
                        }
                        catch(Exception exception)
                        {
                            exceptionsHandler.Handle(exception);
                        }
                    }, null, ScatterOnUiThread);
                });
        }

        public void Bind<TResult>(
            Expression<Func<TResult>> controlPath,
            Expression<Func<TResult>> modelPath)
        {
            // The control path must parse. The model path may not, e.g. a computed expression like
            // () => a.X + a.Y, and then it becomes a one-way binding evaluated by compiling the
            // expression.
            var controlAccessor = ObjectsMemberAccessor<TResult>.Parse(controlPath);

            if(ObjectsMemberAccessor<TResult>.TryParse(modelPath, out var modelAccessor))
            {
                var twoWayBinding = new TwoWayBinding<TResult>(controlAccessor, modelAccessor);
                bindings.Add(twoWayBinding);
                modelValidatorBinder.CreateAddStoreBinding(controlPath, modelPath);

                // A null action means the provider has no mapping for this control type and
                // property, so control edits are never observed. The binding then only moves
                // values from the model to the control.
                var action = bindingProvider.GetSubscribeAction(controlAccessor.InstanceType, controlAccessor.PropertyName);

                action?.Invoke(controlAccessor.Instance,
                    () =>
                    {
                        twoWayBinding.TransferValueFromControl();
                        // When Scatter itself changed the control, the model is still updated but
                        // no nested Scatter starts. A real user edit rescatters so that dependent
                        // controls refresh.
                        if(!scatterInProgress)
                            Scatter();
                    });
            }
            else
            {
                // One-way bindings are neither registered for validation nor subscribed to control
                // events.
                bindings.Add(new OneWayBinding<TResult>(controlAccessor, modelPath));
            }
        }

        public void Scatter()
        {
            // Raised before any value is written so the control callbacks in Bind can see it.
            scatterInProgress = true;
            using(batch.Begin())
            {
                foreach(var binding in bindings)
                {
                    // A failing binding is logged and skipped, so the other bindings are still
                    // updated.
                    try
                    {
                        binding.TransferValueFromModel();
                    }
                    catch(Exception ex)
                    {
                        log.Error($"Scatter error. Binding:\n{binding}", ex);
                    }
                }
            }
            // Raised after the batch is disposed, so handlers see the controls with all their new
            // values.
            AfterScatter?.Invoke();
            scatterInProgress = false;
        }

        public void ScatterOnUiThread()
        {
            // Marshals Scatter onto the UI thread, for callers such as the async action path that
            // may run elsewhere.
            uiThread.Invoke(Scatter);
        }

        public void ScatterOnUiThreadSpecial()
        {
            // If the batch supports ISpecialBatch, it is hidden during the scatter and shown
            // afterwards. Any other batch gets a plain Scatter.
            uiThread.Invoke(() =>
            {
                var specialBatch = batch as ISpecialBatch;
                specialBatch?.Hide();
                Scatter();
                specialBatch?.Show();
            });
        }
    }
}
