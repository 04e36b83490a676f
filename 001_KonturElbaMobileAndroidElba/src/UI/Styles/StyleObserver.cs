/*
 * Applies attribute-driven styles when a page is about to appear. Each injected invoker checks the
 * page's type for its marker attribute, and every match is applied to the page's native activity
 * in the order the styles are enumerated. Pages without a matching attribute are left alone, even
 * if their native controller is not an IBaseElbaActivity. Only a styled page on another kind of
 * controller throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.AndroidElba.Screens;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.View;

namespace Kontur.Elba.Mobile.AndroidElba.UI.Styles
{
    public class StyleObserver : IObserveViewWillAppear
    {
        private readonly IEnumerable<IStyleInvoker> styles;

        public StyleObserver(IEnumerable<IStyleInvoker> styles)
        {
            this.styles = styles;
        }

        public void OnViewWillAppear(ViewContext context)
        {
            if (context.Page == null) return;
            
            var controllerType = context.Page.GetType();
            // ToArray runs every Accepts call before any Apply, so each invoker has its attribute
            // stored first.
            var invokers = this
                .styles
                .Where(s => s.Accepts(controllerType))
                .ToArray();
            
            if (invokers.IsEmpty()) return;

            var vc = context.NativeController as IBaseElbaActivity;
            if (vc == null)
                throw new InvalidOperationException($"styles can be applyed only to IBaseElbaActivityWithLeftMenu pages and {controllerType.FormatName()} is not a page");

            var ctx = new StyleContext
            {
                Page = context.Page,
                Native = vc,
            };

            SetDefaultStyle(vc);

            foreach (var invoker in invokers)
                invoker.Apply(ctx);
        }

        private static void SetDefaultStyle(IBaseElbaActivity activity)
        {
        }

        public class StyleInvoker<TMarker> : IStyleInvoker
            where TMarker : Attribute
        {
            private readonly IStyle<TMarker> style;
            private TMarker attribute;

            public StyleInvoker(IStyle<TMarker> style)
            {
                this.style = style;
            }

            public bool Accepts(Type type)
            {
                // The attribute field is passed by ref so the lookup can fill it, and Apply hands
                // that stored attribute to the style. Apply therefore relies on Accepts having
                // just matched the same page type.
                return type.TryGetCustomAttribute(ref attribute);
            }

            public void Apply(StyleContext context)
            {
                this.style.Apply(context, this.attribute);
            }
        }

        public interface IStyleInvoker
        {
            bool Accepts(Type type);
            void Apply(StyleContext context);
        }
    }
}
