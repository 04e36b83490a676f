namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	/// <summary>
	/// The user's rating of the technician: the number of stars.
	/// </summary>
	public enum ChatTechnicianRating
	{
		OneStar = 1,
		TwoStars = 2,
		ThreeStars = 3,
		FourStars = 4,
		FiveStars = 5
	}
}
