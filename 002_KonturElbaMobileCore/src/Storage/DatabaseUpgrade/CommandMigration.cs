/*
 * Moves rows stored as OldCommand into SynchronizationTaskEntity records that carry a typed,
 * JSON-serialized command. Run returns at once when no table named by oldTableName exists.
 * Otherwise it reads every row, maps each row's Key to a command built from SubjectId, and saves
 * the result. The new record keeps the old Id, OrganizationId, Created and Revision values.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Properties;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.Synchronization.Infrastructure;

namespace Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade
{
    public class CommandMigration : IMigration
    {
        private readonly ISQLite sqLite;

        public CommandMigration(ISQLite sqLite)
        {
            this.sqLite = sqLite;
        }

        public void Run()
        {
            // A database that never had the old table has nothing to migrate.
            if (!sqLite.GetTableNames().Contains(oldTableName))
                return;

            // All old rows are loaded into an array first, so the read has finished before any
            // Save runs.
            var oldCommands = sqLite
                .Table<OldCommand>()
                .ToArray();

            foreach (var oldCommand in oldCommands)
            {
                sqLite.Save(ConvertCommand(oldCommand));
            }
        }

        private static SynchronizationTaskEntity ConvertCommand(OldCommand oldCommand)
        {
            // An unknown Key throws ArgumentOutOfRangeException with the key as the parameter
            // name, which stops Run at that row; earlier rows have already been passed to Save.
            switch (oldCommand.Key)
            {
                case "CreateBankAccount":
                    return CreateCommand(oldCommand, new CreateBankAccountCommand(oldCommand.SubjectId));
                case "SaveBankAccount":
                    return CreateCommand(oldCommand, new SaveBankAccountCommand(oldCommand.SubjectId));
                case "DeleteBankAccount":
                    return CreateCommand(oldCommand, new DeleteBankAccountCommand(oldCommand.SubjectId));
                case "DeleteDocument":
                    return CreateCommand(oldCommand, new DeleteDocumentCommand(oldCommand.SubjectId));
                case "SaveDocument":
                    return CreateCommand(oldCommand, new SaveDocumentCommand(oldCommand.SubjectId));
                case "CreateDocument":
                    return CreateCommand(oldCommand, new CreateDocumentCommand(oldCommand.SubjectId));
                case "CreateContractor":
                    return CreateCommand(oldCommand, new CreateContractorCommand(oldCommand.SubjectId));
                case "SaveRequisites":
                    return CreateCommand(oldCommand, new SaveRequisitesCommand(oldCommand.SubjectId));
                default:
                    throw new ArgumentOutOfRangeException(oldCommand.Key);
            }
        }

        /// <summary>
        /// Key is taken from the new command, not from the old row. CommandType holds the runtime
        /// class name, for example "SaveDocumentCommand".
        /// </summary>
        private static SynchronizationTaskEntity CreateCommand(OldCommand oldCommand, CommandWithId newCommand)
        {
            return new SynchronizationTaskEntity
            {
                Id = oldCommand.Id,
                OrganizationId = oldCommand.OrganizationId,
                Created = oldCommand.Created,
                Key = newCommand.Key,
                DataStr = JsonSerializer.SerializeToString(newCommand),
                CommandType = newCommand.GetType().Name,
                Revision = oldCommand.Revision,
            };
        }

        /// <summary>
        /// Shape of a row in the old table: Key selects the command class and SubjectId is the id
        /// passed to its constructor.
        /// </summary>
        [Table(oldTableName)]
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public class OldCommand : OrganizationEntity, IUpdateTableSchemeWithoutRecreate
        {
            public string Key { get; set; }
            public Guid SubjectId { get; set; }
            public long Revision { get; set; }
        }

        private const string oldTableName = "SynchronizationTaskEntity";
    }
}
