/*
 * Rejects a contractor group name when a contractor group with the same name, compared ignoring
 * case, already exists among the current organization's stored groups.
 */
using System.Linq;

using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Helpers;
using GroupType = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobileGroupType;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class ContractorGroupNameValidator : IValidator<string>
    {
        private readonly IOrganizationScope organizationScope;

        public ContractorGroupNameValidator(
            IOrganizationScope organizationScope)
        {
            this.organizationScope = organizationScope;
        }

        public ValidationResult Validate(string groupName)
        {
            // All groups are loaded and materialized by ToArray before matching, so the
            // case-insensitive comparison runs in memory over every contractor group. Groups of
            // other types may share the name freely.
            if (organizationScope.Select<Group>()
                .Where(x => x.Type == GroupType.ContractorGroup)
                .ToArray()
                .Any(x => x.Name.EqualsIgnoreCase(groupName)))
            {
                return ValidationResult.Error("Группа с таким названием уже существует");
            }
            return ValidationResult.Success();
        }
    }
}
