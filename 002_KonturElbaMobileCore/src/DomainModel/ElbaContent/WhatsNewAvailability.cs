namespace Kontur.Elba.Mobile.Core.DomainModel.ElbaContent
{
	/// <summary>
	/// A condition under which a news item is shown; the default value 0 means no condition.
	/// </summary>
	public enum WhatsNewAvailability
	{
		PincodeNotSet = 1,
	}
}
