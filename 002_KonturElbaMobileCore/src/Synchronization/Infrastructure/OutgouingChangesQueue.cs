/*
 * Persistent queue of outgoing synchronization commands. Enqueue stores each command as JSON with
 * a rising revision, first removing any pending task that has the same key and type name. Execute
 * replays one organization's tasks in revision order and finds each task's handler by type name.
 * It deletes a task only after that handler succeeds. WaitCompleted polls until a given command's
 * task is gone.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Kontur.Elba.Mobile.Core.Exceptions;
    using Kontur.Elba.Mobile.Core.Logging;
    using Kontur.Elba.Mobile.Core.Serialization;
    using Kontur.Elba.Mobile.Core.Storage;

    /// <summary>
    /// Thread-safe task numbering. Next atomically adds one and returns the new value, so a counter
    /// built with 41 yields 42, then 43.
    /// </summary>
    public class Increment
    {
        private long counter;

        public Increment(long initial)
        {
            this.counter = initial;
        }

        public long Next()
        {
            return Interlocked.Increment(ref counter);
        }
    }

    public class OutgouingChangesQueue
    {
        private readonly IOrganizationScope scope;
        private readonly IDatabase database;
        private readonly IEnumerable<ICommandHandlerInvoker> commandHandlers;
        private readonly Increment taskNumber;
        private readonly ILog log;
        private readonly Object lockObject = new object();

        public OutgouingChangesQueue(IOrganizationScope scope, IDatabase database, IEnumerable<ICommandHandlerInvoker> commandHandlers, ILog log)
        {
            this.scope = scope;
            this.database = database;
            this.commandHandlers = commandHandlers;
            this.log = log;
            // Seeding with the largest stored revision keeps new revisions above existing ones. An
            // empty table starts at 0, so the first task gets 1.
            taskNumber = new Increment(GetMaxRevision());
        }

        private long GetMaxRevision()
        {
            try
            {
                return database.Select<SynchronizationTaskEntity>().OrderByDescending(x => x.Revision).FirstOrDefault()?.Revision ?? 0;
            }
            catch (Exception e)
            {
                // Any read error is logged and numbering starts from 0.
                log.Error("GetMaxRevision error", e);
                return 0;
            }
        }
        public void Enqueue(ISynchronizationCommand command)
        {
            // Keeps the delete-then-insert pair of one call from interleaving with another call on
            // this instance.
            lock (lockObject)
            {
                // Removing the earlier task means only the newest data is sent. The new revision
                // then places that data behind tasks queued since.
                foreach (var c in SelectCommands(command).ToArray())
                {
                    scope.Delete(c);
                }
                // CommandType stores the short type name, which Handler later matches against
                // invoker types.
                var task = new SynchronizationTaskEntity
                {
                    Key = command.Key,
                    DataStr = JsonSerializer.SerializeToString(command),
                    CommandType = command.GetType().Name,
                    Revision = this.taskNumber.Next()
                };
                scope.Save(task);
            }
        }

        /// <summary>
        /// Runs tasks in revision order and stops at the first failure. The exception is rethrown,
        /// so the failing task and all later ones stay stored for the next run.
        /// </summary>
        public async Task Execute(Guid organizationId)
        {
            var tasks = database
                .Select<SynchronizationTaskEntity>()
                .Where(x => x.OrganizationId == organizationId)
                .OrderBy(x => x.Revision)
                .ToArray();
            foreach (var task in tasks)
            {
                var handler = Handler(task.CommandType);
                // The handler lookup and deserialization sit outside the try, so their errors
                // escape without the warning below.
                var commandData = (ISynchronizationCommand)JsonSerializer.Deserialize(handler.CommandType, task.DataStr);
                try
                {
                    log.Info($"Begin handle command of type {handler.CommandType} with key {commandData.Key}");
                    // The queue's organization id overrides whatever was serialized with the
                    // command.
                    commandData.OrganizationId = organizationId;
                    await handler.Execute(commandData);
                }
                catch (Exception e)
                {
                    // Network outages are rethrown silently; other errors are logged as warnings
                    // first.
                    var networkUnavailable = e is NetworkUnavailableException;
                    if (!networkUnavailable)
                    {
                        log.Warning($"Error handling command of type {handler.CommandType} with key {commandData.Key}", e);
                    }
                    throw;
                }

                database.Delete(task);
            }
        }

        /// <summary>
        /// Polls once a second until no stored task has this command's key and type name, or until
        /// cancellation is requested. Cancellation returns normally. The delay ignores the token,
        /// so a cancel can be noticed up to a second late.
        /// </summary>
        public async Task WaitCompleted(ISynchronizationCommand command, CancellationToken? cancelation = null)
        {
            while (SelectCommands(command).Any() && (cancelation == null || !cancelation.Value.IsCancellationRequested))
            {
                if (cancelation != null)
                {
                    if (cancelation.Value.IsCancellationRequested)
                    {
                        return;
                    }
                }
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Matches on key and short type name, the same pair that Enqueue uses to replace pending
        /// tasks.
        /// </summary>
        private ITableQuery<SynchronizationTaskEntity> SelectCommands(ISynchronizationCommand command)
        {
            var commandType = command.GetType().Name;
            return scope.Select<SynchronizationTaskEntity>()
                .Where(x => x.Key == command.Key && x.CommandType == commandType);
        }

        /// <summary>
        /// Throws if no invoker or more than one matches the short name. For example, two command
        /// classes with equal names in different namespaces would both match.
        /// </summary>
        private ICommandHandlerInvoker Handler(string handlerType)
        {
            var handler = this.commandHandlers.Where(x => x.CommandType.Name == handlerType).ToArray();
            if (!handler.Any())
            {
                throw new Exception("Не найдено ни одной имплементации обработчика команды " + handlerType);
            }
            if (handler.Length > 1)
            {
                throw new Exception("Должна быть только одна имплементация обработчика команды " + handlerType);
            }
            return handler.Single();
        }

        public interface ICommandHandlerInvoker
        {
            Type CommandType { get; }

            Task Execute(ISynchronizationCommand command);
        }

        /// <summary>
        /// Adapts a typed handler so the queue can call it with an untyped command. CommandType
        /// supplies both the lookup name and the deserialization type.
        /// </summary>
        public class CommandHandlerInvoker<T> : ICommandHandlerInvoker where T : ISynchronizationCommand
        {
            private readonly ISynchronizationCommandHandler<T> handler;

            public CommandHandlerInvoker(ISynchronizationCommandHandler<T> handler)
            {
                this.handler = handler;
            }

            public Type CommandType => typeof(T);

            public Task Execute(ISynchronizationCommand command)
            {
                // The cast throws InvalidCastException if the command is not a T.
                return handler.Execute((T)command);
            }
        }

        public bool HaveAny(Guid organizationId)
        {
            return database
                .Select<SynchronizationTaskEntity>()
                .Where(x => x.OrganizationId == organizationId)
                .Count() > 0;
        }
    }

    /// <summary>
    /// Stored form of one queued command. Key and CommandType identify it, Revision orders
    /// execution, and DataStr holds the JSON.
    /// </summary>
    [Table("SynchronizationTasks")]
    public class SynchronizationTaskEntity : OrganizationEntity, IDefineIndexes<SynchronizationTaskEntity>, Storage.ApplicationStorage.IUpdateTableSchemeWithoutRecreate
    {
        public string Key { get; set; }

        public string CommandType { get; set; }

        public long Revision { get; set; }

        public string DataStr { get; set; }

        public void Define(IndexFactory.IndexBuilder<SynchronizationTaskEntity> builder)
        {
            builder.Index(x => x.Revision);
            // This composite index fits Execute's filter by organization and ordering by revision.
            builder.Index(x => x.OrganizationId, x => x.Revision);
        }
    }
}
