/*
 * Reads and saves the chat user's name in user settings, and can suggest a name based on the
 * organization.
 */
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Chat
{
	public class ChatUserNameStore
	{
		private readonly UserSettingsRepository userSettingsRepository;
		private readonly OrganizationRepository organizationRepository;

		public ChatUserNameStore(UserSettingsRepository userSettingsRepository, OrganizationRepository organizationRepository)
		{
			this.organizationRepository = organizationRepository;
			this.userSettingsRepository = userSettingsRepository;
		}

		/// <summary>
		/// Suggests a name only for an IP organization that has a name, removing "ИП " from the
		/// formatted name. Any other organization gives an empty string.
		/// </summary>
		public string PredictName()
		{
			var organization = organizationRepository.Get();

			if (OrganizationHelpers.IsIp(organization) && OrganizationHelpers.HaveName(organization))
				return OrganizationHelpers.FormatName(organization).Replace("ИП ", "");

			return string.Empty;
		}

		public bool NameSaved => StringHelpers.IsFilled(Name);

		public string Name
		{
			get => userSettingsRepository.GetSettings()?.ChatUserName;
			// Blank values are ignored, so this setter cannot clear a saved name. An unchanged
			// value skips the save, and settings are created new when none exist.
			set
			{
				if (StringHelpers.IsNotFilled(value)) 
					return;

				var currentUserSettings = userSettingsRepository.GetSettings() ?? new UserSettings();

				if (currentUserSettings.ChatUserName == value)
					return;

				currentUserSettings.ChatUserName = value;

				userSettingsRepository.SaveOrUpdateSettings(currentUserSettings);
			}
		}
	}
}
