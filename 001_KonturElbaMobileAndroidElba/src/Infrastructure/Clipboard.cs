/*
 * Wraps the Android clipboard service. The manager is fetched from the kept context, fetched again
 * on each call while it is still missing, and then used either to read the first clip item as text
 * or to write plain text and show a short toast with it.
 */
using System;
using Android.Content;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Business;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	public class Clipboard : IClipboard
	{
		private ClipboardManager clipboardManager;

		public Clipboard()
		{
			InitClipboard();
		}

		private void InitClipboard()
		{
			// Any failure here leaves the manager null; GetString and PutString then retry and
			// fall back rather than throw.
			try
			{
				clipboardManager = (ClipboardManager)ContextKeeper.Instance.SafetyGet(ContextGet.LoadResourceValues).GetSystemService(Context.ClipboardService);
			}
			catch (Exception)
			{
			}
		}

		public string GetString()
		{
			if (clipboardManager is null)
			{
				InitClipboard();
			}

			if (clipboardManager is null)
			{
				// With no manager the result is an empty string, whereas an absent or empty clip
				// yields null at the end.
				return "";
			}

			var clipboadData = clipboardManager.PrimaryClip;
			if (clipboadData != null && clipboadData.ItemCount > 0)
			{
				return clipboadData.GetItemAt(0).Text;
			}

			return null;
		}

		public void PutString(string text)
		{
			if (clipboardManager is null)
			{
				InitClipboard();
			}

			if (clipboardManager is null)
			{
				return;
			}

			var toastText = "Скопированный текст: " + text;

			var context = ContextKeeper.Instance.SafetyGet(ContextGet.UIAction);
			var clipData = ClipData.NewPlainText("Скопировано из приложения \"Контур.Эльба\"", text);
			clipboardManager.PrimaryClip = clipData;

			Toast.MakeText(context, toastText, ToastLength.Short).Show();
		}
	}
}
