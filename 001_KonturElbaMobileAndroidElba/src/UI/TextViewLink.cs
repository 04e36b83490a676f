/*
 * A clickable text span that passes taps to an assignable callback and draws its text in the set
 * colour with no underline.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class TextViewLink : ClickableSpan
    {
	    public Color Color { get; set; }
	    public Action<View> Click;
	    public override void OnClick(View widget) => Click?.Invoke(widget);

	    public override void UpdateDrawState(TextPaint ds)
	    {
		    base.UpdateDrawState(ds);
		    ds.UnderlineText = false;
            ds.Color = Color;
        }
    }
}
