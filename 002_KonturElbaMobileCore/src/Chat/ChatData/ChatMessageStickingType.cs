namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	/// <summary>
	/// How a message joins its neighbours: alone, first, inside or last of a group. The Android
	/// names are aliases; Full, the loader row's, stands alone as None does.
	/// </summary>
	public enum ChatMessageStickingType
	{
		None,
		Top,
		Middle,
		Bottom,
		Full = None,

		NotStrick = None,
		TopStrick = Top,
		TopBottomStrick = Middle,
		BottomStrick = Bottom
	}
}
