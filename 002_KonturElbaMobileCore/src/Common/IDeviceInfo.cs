/*
 * Contract for device details: OS and device versions, screen size as whole numbers, a hardware
 * identifier, readable names and one boolean check.
 */
namespace Kontur.Elba.Mobile.Core.Common
{
	public interface IDeviceInfo
	{
		string GetOSVersion();

		string GetDeviceVersion();

		int GetScreenHeight();

		int GetScreenWidth();

		/// <summary>
		/// Nullable, so an implementation can report no diagonal.
		/// </summary>
		decimal? GetRealScreenDiagonal();

		string GetDeviceHardwareId();

		string GetDeviceHumanReadableName();

		string GetDeviceHumanReadableSecondName();

		bool IsOldUrlAndroid();
	}
}
