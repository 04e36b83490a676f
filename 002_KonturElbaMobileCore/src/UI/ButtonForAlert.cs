/*
 * Pairs button text with a click callback. Each constructor sets either OnClick or AsyncOnClick
 * and leaves the other null, so a caller checks which one is present.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI
{
    public class ButtonForAlert
    {
        public string Text { get; }

        public Func<IActionResult> OnClick { get; }

        public Func<Task<IActionResult>> AsyncOnClick { get; }

        /// <summary>
        /// A text-only button gets a no-op Action, so clicking it just returns a NoActionResult.
        /// </summary>
        public ButtonForAlert(string text) : this(text, () => { })
        { }

        public ButtonForAlert(string text, Func<IActionResult> onClick)
        {
            Text = text;
            OnClick = onClick;
        }

        /// <summary>
        /// A callback without a result is wrapped to return a NoActionResult after it runs; the
        /// async form below does the same once its task completes.
        /// </summary>
        public ButtonForAlert(string text, Action onClick)
        {
            Text = text;
            OnClick = () =>
            {
                onClick();
                return new NoActionResult();
            };
        }

        public ButtonForAlert(string text, Func<Task<IActionResult>> onClickAsync)
        {
            Text = text;
            AsyncOnClick = onClickAsync;
        }

        public ButtonForAlert(string text, Func<Task> onClickAsync)
        {
            Text = text;
            AsyncOnClick = async () =>
            {
                await onClickAsync();
                return new NoActionResult();
            };
        }
    }
}
