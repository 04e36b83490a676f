// Stand-in for Android.Views.ContextThemeWrapper (Mono.Android): a context wrapper with its own theme.
using System;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Views
{
	public partial class ContextThemeWrapper : ContextWrapper
	{
		Resources.Theme theme;
		int themeResource;

		public ContextThemeWrapper(Context @base, int themeResId) : base(@base)
		{
			themeResource = themeResId;
		}

		protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>The theme: the base context's theme with this wrapper's style (and any set later) applied on top.</summary>
		public override Resources.Theme Theme
		{
			get
			{
				if (theme == null)
				{
					theme = new Resources.Theme(Resources, 0);
					var baseTheme = BaseContext != null ? BaseContext.Theme : null;
					if (baseTheme != null)
					{
						foreach (var style in baseTheme.Styles)
							theme.ApplyStyle(style, true);
					}
					if (!theme.Styles.Contains(DefaultThemeId))
						theme.ApplyStyle(DefaultThemeId, true);
					theme.ApplyStyle(themeResource, true);
				}
				return theme;
			}
		}

		public override void SetTheme(int resid)
		{
			themeResource = resid;
			Theme.ApplyStyle(resid, true);
		}
	}
}
