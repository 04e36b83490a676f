namespace Kontur.Elba.Mobile.Core.Helpers
{
	/// <summary>
	/// How a document's status is shown: Bad ones are highlighted as a problem.
	/// </summary>
	public enum DocumentStatusLevel
	{
		Normal,
		InProcess = Normal,
		Bad,
		Good,
	}
}
