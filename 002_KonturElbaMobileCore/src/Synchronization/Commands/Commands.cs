/*
 * Defines the synchronization commands that handlers in this namespace receive by type. Most wrap
 * a single entity id through CommandWithId. The others implement ISynchronizationCommand directly
 * and build their own Key string, some from the type name alone and some from their data as well.
 * OrganizationId is settable on the commands that declare it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Letters;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class MarkAsReadLetterCommand : CommandWithId
    {
        public MarkAsReadLetterCommand(Guid id) : base(id)
        {
        }
    }

    public class MarkAsReadWhatsNewCommand : ISynchronizationCommand
    {
        public Guid[] Ids { get; private set; }

        public MarkAsReadWhatsNewCommand(IEnumerable<Guid> ids)
        {
            // Ids are sorted so that the same set in any order yields the same Key; for example,
            // {b, a} and {a, b} both end in "_a_b".
            Ids = ids.OrderBy(x => x).ToArray();
        }

        /// <summary>
        /// Uses the full type name, including the namespace, followed by all ids joined with
        /// underscores.
        /// </summary>
        public string Key => GetType()?.ToString() + "_" + string.Join("_", Ids);

        public Guid OrganizationId { get; set; }
    }

    public class SaveBankAccountCommand : CommandWithId
    {
        public SaveBankAccountCommand(Guid id) : base(id)
        {
        }
    }

    public class SaveContractorBankAccountCommand : CommandWithId
    {
        public SaveContractorBankAccountCommand(Guid id) : base(id)
        {
        }
    }

    public class SaveDocumentCommand : CommandWithId
    {
        public SaveDocumentCommand(Guid id) : base(id)
        {
        }
    }

    public class SaveKdrLineCommand : CommandWithId
    {
        public SaveKdrLineCommand(Guid id) : base(id)
        {
        }
    }

    public class SaveLetterCommand : CommandWithId
    {
        public SaveLetterCommand(Guid id) : base(id)
        {
        }
    }

    public class SavePaymentBillRelationCommand : CommandWithId
    {
        public SavePaymentBillRelationCommand(Guid id) : base(id)
        {
        }
    }

    public class SaveRequisitesCommand : CommandWithId
    {
        public SaveRequisitesCommand(Guid id) : base(id)
        {
        }
    }

    public class SetThisDeviceForPushAuth : ISynchronizationCommand
    {
        /// <summary>
        /// Constant Key, so every instance shares one key whatever its organization.
        /// </summary>
        public string Key => nameof(SetThisDeviceForPushAuth);
        public Guid OrganizationId { get; set; }

        public SetThisDeviceForPushAuth(Guid organizationId)
        {
            OrganizationId = organizationId;
        }
    }

    public class UpdatePaySelfInsuranceTotalSumToPayCommand : ISynchronizationCommand
    {
        /// <summary>
        /// Appends the task's TaskKey, so commands for different tasks get different keys;
        /// TaskIdentity must be non-null when Key is read.
        /// </summary>
        public string Key => nameof(UpdatePaySelfInsuranceTotalSumToPayCommand) + TaskIdentity.TaskKey;
        public Guid OrganizationId { get; set; }
        public MobileTaskIdentity TaskIdentity { get; }
        public decimal? TotalSum { get; set; }

        public UpdatePaySelfInsuranceTotalSumToPayCommand(MobileTaskIdentity taskIdentity, decimal? totalSum)
        {
            TaskIdentity = taskIdentity;
            TotalSum = totalSum;
        }
    }

    public class UpdatePushSettingsCommand : ISynchronizationCommand
    {
        public string Key => nameof(UpdatePushSettingsCommand);
        public Guid OrganizationId { get; set; }
    }

    public class TurnOffPushSettingsCommand : ISynchronizationCommand
    {
        /// <summary>
        /// Uses the runtime class name, so a subclass would get its own key.
        /// </summary>
        public string Key => GetType().Name;
        public Guid OrganizationId { get; set; }
    }
}
