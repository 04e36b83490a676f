/*
 * Reports Android device facts to core code through IDeviceInfo: OS release, model, screen pixels
 * and physical diagonal, hardware id and a display name. Most values come straight from Build and
 * the system DisplayMetrics. The hardware id is also cached in application state, so a last known
 * value can be returned when no context or id is available.
 */
using System;
using Android.OS;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Common
{
	public class DeviceInfo : IDeviceInfo
	{
		private readonly Lazy<IApplicationState> applicationStateLazy;


		public DeviceInfo(Lazy<IApplicationState> applicationStateLazy)
		{
			this.applicationStateLazy = applicationStateLazy;
		}

		public string GetOSVersion()
		{
			return Build.VERSION.Release.EmptyIfNull();
		}

		public string GetDeviceVersion()
		{
			return Build.Model.EmptyIfNull();
		}

		public int GetScreenHeight()
		{
			return Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels;
		}

		public int GetScreenWidth()
		{
			return Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels;
		}

		public decimal? GetRealScreenDiagonal()
		{
			try
			{
				// Pixels divided by dots per inch gives inches. For example, 1080/420 ≈ 2.57 and
				// 1920/420 ≈ 4.57 give a diagonal of about 5.2 after rounding to one decimal. Any
				// exception yields null.
				var realWidth = Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels / Android.Content.Res.Resources.System.DisplayMetrics.Xdpi;
				var realHeight = Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels / Android.Content.Res.Resources.System.DisplayMetrics.Ydpi;
				return Convert.ToDecimal(Math.Round(Math.Sqrt(realHeight * realHeight + realWidth * realWidth), 1));
			}
			catch (Exception)
			{
			}

			return null;
		}

		public string GetDeviceHardwareId()
		{
			var context = ContextKeeper.Instance.SafetyGet(ContextGet.UIAction);
			// Without a UI context the secure setting cannot be read, so the id saved by an
			// earlier call is returned.
			if (context == null)
				return applicationStateLazy.Value.LastDeviceHardwareId;
			var id = Android.Provider.Settings.Secure
				.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
			// A filled id refreshes the cached value; an empty one falls back to it.
			if (id.IsFilled())
				applicationStateLazy.Value.LastDeviceHardwareId = id;
			else
				id = applicationStateLazy.Value.LastDeviceHardwareId;
			return id;
		}

		public string GetDeviceHumanReadableName()
		{
			return Build.Manufacturer.EmptyIfNull().Capitalize() + " " + Build.Model;
		}

		public string GetDeviceHumanReadableSecondName()
		{
			return "";
		}

		public bool IsOldUrlAndroid()
		{
			// API level 23 is Android 6.0, so only earlier versions report true.
			return (int)Build.VERSION.SdkInt < 23;
		}
	}
}
