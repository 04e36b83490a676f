namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api
{
	/// <summary>
	/// Registers a device for push notifications; TypesToSend selects which kinds of push it will
	/// receive.
	/// </summary>
	public class MobileUpdatePushNotificationSettingsRequest
	{
		/// <summary>
		/// РегистрационныйId устройства - токен апулласа (только передавать Registration id из GCM/APNs)
		/// </summary>
		public string RegistrationId { get; set; }

		/// <summary>
		/// Типы отправляемых пушей
		/// </summary>
		public MobilePushNotificationType TypesToSend { get; set; }

		/// <summary>
		/// Id устройства
		/// </summary>
		public string DeviceHardwareId { get; set; }

		/// <summary>
		/// Имя устройства iPhone/Nexus 4
		/// </summary>
		public string DeviceName { get; set; }

		/// <summary>
		/// Тип OS  iPhone/android
		/// </summary>
		public string DeviceSecondName { get; set; }
	}
}
