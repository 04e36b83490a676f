/*
 * Maps view-model types to the Android activity types that show them, and builds a ViewContext
 * that pairs a new, initialized model with a model binder. At construction it asks the container
 * for every implementation of BaseElbaActivity<>, reads the IPage<T> interface each one declares,
 * and records T → activity type. It also stores the appearance and disappearance observers in
 * ObserversKeeper's static properties. GetContext and GetContextForFragment both create the model
 * through the container, run its Init methods, build its validation rules, and wrap those rules in
 * a validator binder and a binder that use a shared no-op batch. Only GetContext requires a mapped
 * page and reports the page's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.Screens;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using SimpleContainer;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class ActivityControllerFactory
    {
        /// <summary>
        /// One instance is shared by every binder this factory creates; its Begin returns a
        /// disposable whose disposal does nothing.
        /// </summary>
        private static readonly IBatch CurrentEmptyBatch = new EmptyBatch();
        private readonly IContainer container;
        private readonly Func<object, ModelBinder> modelBinderFactory;
        private readonly Func<object, ModelValidatorBinder> validatorBinderFactory;
        /// <summary>
        /// Keys are the T of each activity's IPage&lt;T&gt;, and values are the activity types; the
        /// map is filled once in the constructor and never changed.
        /// </summary>
        private readonly Dictionary<Type, Type> modelToPageMap;

        public ActivityControllerFactory(IContainer container,
                                         IEnumerable<IObserveViewDidAppear> didAppearObservers,
                                         IEnumerable<IObserveViewWillAppear> willAppearObservers,
                                         IEnumerable<IObserveViewWillDisappear> willDisappearingObservers,
                                         IEnumerable<IObserveViewDidDisappear> didDisappearingObservers,
                                         Func<object, ModelBinder> modelBinderFactory,
                                         Func<object, ModelValidatorBinder> validatorBinderFactory)
        {
            this.container = container;
            // These are static properties, so every construction overwrites them and the most
            // recently built factory's observers are the ones kept.
            ObserversKeeper.DidAppearObservers = didAppearObservers;
            ObserversKeeper.WillAppearObservers = willAppearObservers;
            ObserversKeeper.WillDisappearingObservers = willDisappearingObservers;
            ObserversKeeper.DidDisappearingObservers = didDisappearingObservers;
            this.modelBinderFactory = modelBinderFactory;
            this.validatorBinderFactory = validatorBinderFactory;
            modelToPageMap = MapModelTypes(container.GetImplementationsOf(typeof(BaseElbaActivity<>)));
        }

        public IPage GetPageWithoutInitialization(Type type)
        {
            // Creates only the page, with no model or binder; an unmapped type throws
            // KeyNotFoundException from the dictionary indexer.
            return (IPage)container.Create(modelToPageMap[type]);
        }

        public ViewContext GetContext(Type modelType, object initData, out Type activityType)
        {
            // This explicit check gives an error naming the model, instead of a bare
            // KeyNotFoundException from the indexer below.
            if (!modelToPageMap.ContainsKey(modelType))
                throw new Exception("no page for model " + modelType.FormatName());

            activityType = modelToPageMap[modelType];

            var model = (ElbaViewModel)container.Create(modelType);
            // Init runs before the rules are defined, so Define sees a model already populated
            // from initData.
            InvokeInitMethod(model, initData);

            ValidationRules validation = DefineValidation(model);
            // The same rules object is stored on the model and passed to the validator binder, so
            // both see one rule set.
            model.validation = validation;
            ModelValidatorBinder validatorBinder = validatorBinderFactory(new { validation });
            ModelBinder binder = modelBinderFactory(new { validatorBinder, batch = CurrentEmptyBatch });

            return new ViewContext
            {
                Binder = binder,
                Model = model
            };
        }

        /// <summary>
        /// Follows the same steps as GetContext but skips the page lookup, so any type the
        /// container can create is accepted; initData defaults to null.
        /// </summary>
        public ViewContext GetContextForFragment(Type modelType, object initData = null)
        {
            var model = (ElbaViewModel)container.Create(modelType);
            InvokeInitMethod(model, initData);

            ValidationRules validation = DefineValidation(model);
            model.validation = validation;
            ModelValidatorBinder validatorBinder = validatorBinderFactory(new { validation });
            ModelBinder binder = modelBinderFactory(new { validatorBinder, batch = CurrentEmptyBatch });

            return new ViewContext
            {
                Binder = binder,
                Model = model
            };
        }

        /// <summary>
        /// A model that does not implement IDefineValidation gets an empty rule set, never null.
        /// </summary>
        private static ValidationRules DefineValidation(ElbaViewModel model)
        {
            var validation = new ValidationRules();
            (model as IDefineValidation)?.Define(validation);
            return validation;
        }

        /// <summary>
        /// The parameterless Init runs first, then at most one typed Init(initData); a model
        /// implementing both interfaces gets both calls. A model implementing, say,
        /// IInitableModel&lt;int&gt; and IInitableModel&lt;string&gt; throws before either typed
        /// call.
        /// </summary>
        private static void InvokeInitMethod(ElbaViewModel model, object initData)
        {
            (model as IInitableModel)?.Init();

            Type[] initableInterfaces = model.GetType().GetInterfaces()
                .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IInitableModel<>)).ToArray();
            if (initableInterfaces.Length > 1)
                throw new InvalidOperationException($"More than one IInitableModel implementation found on model of type {model.GetType()}");

            if (initableInterfaces.TrySingle(out Type typedInitable))
                typedInitable.GetMethod("Init")?.Invoke(model, new[] { initData });
        }

        private static Dictionary<Type, Type> MapModelTypes(IEnumerable<Type> controllerTypes)
        {
            var map = new Dictionary<Type, Type>();
            foreach (Type controllerType in controllerTypes)
            {
                // SingleOrDefault throws if one activity implements IPage<> for two models; types
                // with no IPage<> are skipped.
                Type pageType = controllerType.GetInterfaces().SingleOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IPage<>));
                if (pageType == null)
                    continue;
                Type modelType = pageType.GetGenericArguments().Single();
                // Add throws if two activities declare the same model, which keeps each model
                // mapped to exactly one page.
                map.Add(modelType, controllerType);
            }

            return map;
        }

        private class EmptyBatch : IBatch
        {
            public IDisposable Begin()
            {
                return new ActionDisposable(() => { });
            }
        }
    }
}
