using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI
{
    /// <summary>
    /// Exactly one of Click and ClickAsync is set, depending on the constructor; the other stays
    /// null.
    /// </summary>
    public class MenuItem
    {
        public bool IsDestructive { get; private set; }

        public bool Selected { get; set; }

        public string Name { get; private set; }

        public Func<Task<IActionResult>> ClickAsync { get; private set; }

        public Func<IActionResult> Click { get; private set; }

        public MenuItem(string name, Func<Task> clickAsync, bool isDestructive = false)
        {
            Name = name;
            // The wrapped task is awaited: the result completes when clickAsync completes and its
            // exceptions propagate to the caller.
            ClickAsync = async () =>
            {
                await clickAsync();
                return (IActionResult)new NoActionResult();
            };
            IsDestructive = isDestructive;
        }

        /// <summary>
        /// Void handlers are wrapped to return NoActionResult.
        /// </summary>
        public MenuItem(string name, Action click, bool isDestructive = false)
        {
            Name = name;
            Click = () =>
            {
                click();
                return new NoActionResult();
            };
            IsDestructive = isDestructive;
        }

        public MenuItem(string name, Func<Task<IActionResult>> clickAsync, bool isDestructive = false)
        {
            Name = name;
            ClickAsync = clickAsync;
            IsDestructive = isDestructive;
        }

        /// <summary>
        /// A highlighted item is shown as a destructive one, the one highlight a menu item has.
        /// </summary>
        public MenuItem(string name, Func<IActionResult> click, bool isDestructive = false, bool highlightning = false)
        {
            Name = name;
            Click = click;
            IsDestructive = isDestructive || highlightning;
        }
    }
}
