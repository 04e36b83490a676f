/*
 * Dispatches an action result to the executor registered for its runtime type. Each nested invoker
 * wraps one typed executor and reports the result type it handles. Execute finds the one invoker
 * whose type equals the result's runtime type and hands the result to it. The invoker then casts
 * the result back to its own type. A null result, or a type with no invoker, raises an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.ModelBinding.ActionResults
{
    public class ActionResultExecutor
    {
        private readonly IEnumerable<IActionResultExecutorInvoker> invokers;

        public ActionResultExecutor(IEnumerable<IActionResultExecutorInvoker> invokers)
        {
            this.invokers = invokers;
        }

        public void Execute(IActionResult result)
        {
            if(result == null)
                throw new Exception("result is null");
            var resultType = result.GetType();
            // The match is exact type equality, so an invoker for a base result type never serves
            // a subclass. Two invokers for the same type make SingleOrDefault throw
            // InvalidOperationException.
            var invoker = invokers.SingleOrDefault(x => x.Type == resultType);
            if(invoker == null)
                throw new Exception($"Not found executor for {resultType}");
            invoker.Execute(result);
        }

        public class ActionResultExecutorInvoker<TActionResult> : IActionResultExecutorInvoker
        {
            private readonly IActionResultExecutor<TActionResult> executor;

            public ActionResultExecutorInvoker(IActionResultExecutor<TActionResult> executor)
            {
                this.executor = executor;
            }

            public Type Type => typeof(TActionResult);

            public void Execute(IActionResult actionResult)
            {
                // When reached through ActionResultExecutor.Execute, this cast cannot fail,
                // because the invoker was chosen by this same Type.
                executor.Execute((TActionResult)actionResult);
            }
        }

        public interface IActionResultExecutorInvoker
        {
            Type Type { get; }

            void Execute(IActionResult actionResult);
        }
    }
}
