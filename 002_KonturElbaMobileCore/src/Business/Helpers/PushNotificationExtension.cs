/*
 * Translates the app's push notification type into the matching API-side mobile enum, with one
 * case per member. ReportStatusChanged maps to ReportStatus, and the others keep their names. Any
 * unlisted value throws ArgumentOutOfRangeException, so a new PushNotificationType member needs a
 * case here before it can be converted.
 */
using System;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
	public static class PushNotificationExtension
	{
		public static MobilePushNotificationType ToMobile(this PushNotificationType type)
		{
			switch (type)
			{
				case PushNotificationType.Task:
					return MobilePushNotificationType.Task;
				case PushNotificationType.ReportStatusChanged:
					return MobilePushNotificationType.ReportStatus;
				case PushNotificationType.PaymentImported:
					return MobilePushNotificationType.PaymentImported;
				case PushNotificationType.News:
					return MobilePushNotificationType.News;
				case PushNotificationType.SpecialOffers:
					return MobilePushNotificationType.SpecialOffers;
				case PushNotificationType.LetterReceived:
					return MobilePushNotificationType.LetterReceived;
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}
	}
}
