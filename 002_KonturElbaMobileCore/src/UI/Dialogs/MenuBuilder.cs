/*
 * Collects a menu's title, items and whether a cancel button is added, through chained calls that
 * each return the same builder, then hands them to IMenu on Show or ShowAsync. Items keep the
 * order they were added in. Each show passes a fresh array copy of them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.PlatformDetecting;

namespace Kontur.Elba.Mobile.Core.UI.Dialogs
{
    public class MenuBuilder
    {
        private readonly IMenu menu;
        private readonly ICurrentPlatformDetector currentPlatformDetector;

        private string titleText;
        private readonly List<MenuItem> buttons;

        /// <summary>
        /// Cancel is on until SetCancelable or SetCancelableWhenOsIs changes it, and the later of
        /// those calls wins.
        /// </summary>
        private bool addCancelButton = true;

        public MenuBuilder(IMenu menu, ICurrentPlatformDetector currentPlatformDetector)
        {
            this.menu = menu;
            this.currentPlatformDetector = currentPlatformDetector;

            buttons = new List<MenuItem>();
        }

        public MenuBuilder SetTitle(string title)
        {
            titleText = title;

            return this;
        }

        public MenuBuilder SetCancelable(bool cancelable = true)
        {
            addCancelButton = cancelable;

            return this;
        }

        /// <summary>
        /// Turns cancel on only when the current platform equals the one passed, and off otherwise.
        /// </summary>
        public MenuBuilder SetCancelableWhenOsIs(MobilePlatform mobilePlatform)
        {
            addCancelButton = currentPlatformDetector.GetPlatform() == mobilePlatform;

            return this;
        }

        public MenuBuilder AddButton(MenuItem item)
        {
            buttons.Add(item);

            return this;
        }

        public MenuBuilder AddButtons(IEnumerable<MenuItem> items)
        {
            buttons.AddRange(items);

            return this;
        }

        /// <summary>
        /// The cast sends the array to the IEnumerable overload instead of back into this one.
        /// </summary>
        public MenuBuilder AddButtons(params MenuItem[] items)
        {
            return AddButtons((IEnumerable<MenuItem>)items);
        }

        public void Show()
        {
            EnsureAnyButtonSet();

            menu.Show(titleText, buttons.ToArray(), addCancelButton);
        }

        public Task<IActionResult> ShowAsync()
        {
            EnsureAnyButtonSet();

            return menu.ShowAsync(titleText, buttons.ToArray(), addCancelButton);
        }

        /// <summary>
        /// The cancel button does not count; with no items an OperationCanceledException is thrown
        /// before IMenu is called.
        /// </summary>
        private void EnsureAnyButtonSet()
        {
            if (buttons.IsEmpty())
                throw new OperationCanceledException("You should set at leatest one button, exclude cancel button");
        }
    }
}
