/*
 * An UnderlineSpan that turns underlining off when drawing, so the text it covers is drawn without
 * an underline.
 */
using Android.Text.Style;
using Android.Text;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;
using Android.Graphics;
using Android.Text.Method;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	public class NoUnderlineSpan : UnderlineSpan
	{
        /// <summary>
        /// Base is not called; only UnderlineText changes and the paint's other settings stay as
        /// they are.
        /// </summary>
        public override void UpdateDrawState(TextPaint ds)
        {
            ds.UnderlineText = false;
        }
	}
}
