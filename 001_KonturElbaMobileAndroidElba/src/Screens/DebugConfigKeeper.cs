/*
 * Stores one ElbaEndpointSettings value as JSON under a single key in the private "DebugOption"
 * shared preferences. A saved value is read back with the same serializer.
 */
using Android.Content;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Serialization;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
	public class DebugConfigKeeper
	{
		readonly ISharedPreferences sharedPreferences;
		private const string elbaEndpointSettingsKey = "ElbaEndpointSettings";

		public DebugConfigKeeper(Context context)
		{
			sharedPreferences = context.GetSharedPreferences("DebugOption", FileCreationMode.Private);
		}

		public ElbaEndpointSettings GetEndpointSettings()
		{
			// When nothing is stored, the empty-string default is passed to the deserializer.
			var endpointSettingsString = sharedPreferences.GetString(elbaEndpointSettingsKey, "");
			if (endpointSettingsString == null)
				return null;
			var elbaEndpointSettings = JsonSerializer.Deserialize<ElbaEndpointSettings>(endpointSettingsString);
			return elbaEndpointSettings;
		}

		public void SaveEndpointSettings(ElbaEndpointSettings elbaEndpointSettings)
		{
			// Commit writes the value synchronously, so it can be read back at once.
			sharedPreferences.Edit().PutString(elbaEndpointSettingsKey, JsonSerializer.SerializeToString(elbaEndpointSettings)).Commit();
		}
	}
}
