/*
 * Collects diagnostic details into a plain-text block for an email body: app version, the
 * organisation's INN when an organisation is selected, the last login, the OS version and the
 * device name. Each entry is a 'label: value' line. Missing version, OS or device values appear as
 * empty values, while the INN and login lines are omitted entirely when empty. The block is
 * preceded by a dashed divider line.
 */
using System.Text;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public class UserInfoForEmailProvider
    {
        private readonly OrganizationRepository organizationRepository;
        private readonly IOrganizationContext organizationContext;
        private readonly IInstallationHistory installationHistory;
        private readonly IApplicationInfo applicationInfo;
        private readonly IDeviceInfo deviceInfo;

        public UserInfoForEmailProvider(OrganizationRepository organizationRepository,
                                        IOrganizationContext organizationContext,
                                        IInstallationHistory installationHistory, IApplicationInfo applicationInfo, IDeviceInfo deviceInfo)
        {
            this.organizationRepository = organizationRepository;
            this.organizationContext = organizationContext;
            this.installationHistory = installationHistory;
            this.applicationInfo = applicationInfo;
            this.deviceInfo = deviceInfo;
        }

        public string GetText()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("Версия приложения: {0}\n", applicationInfo.GetVersion().EmptyIfNull());
            // The repository is read only when an organisation context is set; a null organisation
            // or an empty INN skips the line.
            if (organizationContext.GetOrDefault() != null)
            {
                var organization = organizationRepository.Get();
                if (organization != null && !organization.Inn.IsEmpty())
                {
                    sb.AppendFormat("ИНН: {0}\n", organization.Inn);
                }
            }

            if (!installationHistory.LastAccessLogin.IsEmpty())
            {
                sb.AppendFormat("Логин: {0}\n", installationHistory.LastAccessLogin);
            }

            sb.AppendFormat("ОС: {0}\n", deviceInfo.GetOSVersion().EmptyIfNull());
            sb.AppendFormat("Устройство: {0}\n", deviceInfo.GetDeviceHumanReadableName().EmptyIfNull());

            return sb.Length == 0 ? null : "\n--------------------------\n" + sb;
        }
    }
}
