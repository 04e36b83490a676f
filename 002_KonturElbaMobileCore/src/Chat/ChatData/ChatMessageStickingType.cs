namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	/// <summary>
	/// How a message joins its neighbours: alone, first, inside or last of a group. Full marks the
	/// Android loader row; the other Android names are aliases.
	/// </summary>
	public enum ChatMessageStickingType
	{
		None,
		Top,
		Middle,
		Bottom,
		Full,

		NotStrick = None,
		TopStrick = Top,
		TopBottomStrick = Middle,
		BottomStrick = Bottom
	}
}
