/*
 * Reply with a single Name field, bound by its default JSON name.
 */
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class KonturDriveFileCreatingResultResponse
	{
		public string Name { get; set; }
	}
}
