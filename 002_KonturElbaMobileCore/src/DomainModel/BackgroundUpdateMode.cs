/*
 * Background update setting whose members start at 1 (Off = 1, WiFi = 2, All = 3), so the default
 * value 0 matches no member.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel
{
	public enum BackgroundUpdateMode
	{
		Off = 1,
		WiFi,
		All
	}
}
