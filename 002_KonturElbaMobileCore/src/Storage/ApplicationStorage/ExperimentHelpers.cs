/*
 * Holds two classes for experiments. ChosenOneRepository checks whether a ChosenOne row matches a
 * set of fields. ExperimentHelper receives a server option helper, that repository and the abonent
 * context, and keeps them in its fields.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    public class ChosenOneRepository
    {
        private readonly Database database;

        public ChosenOneRepository(Database database)
        {
            this.database = database;
        }

        /// <summary>
        /// Every one of the five arguments takes part in the comparison, including those left at
        /// their null defaults. An omitted argument is compared like any other value, not skipped.
        /// </summary>
        public bool Exists(Guid? abonentId = null, Guid? userId = null, Guid? organizationId = null,
            string key = null, string value = null)
        {
            // Any stops at the first match, so this asks whether a row exists and does not count
            // rows.
            return database.Select<ChosenOne>().Any(x =>
                x.AbonentId == abonentId && x.UserId == userId && x.OrganizationId == organizationId && x.Key == key &&
                x.Value == value);
        }
    }

    public class ExperimentHelper
    {
        private readonly ServerApplicationOptionHelper serverApplicationOptionHelper;
        private readonly ChosenOneRepository chosenOneRepository;
        private readonly IAbonentContext abonentContext;

        public ExperimentHelper(
            ServerApplicationOptionHelper serverApplicationOptionHelper, 
            ChosenOneRepository chosenOneRepository,
            IAbonentContext abonentContext)
        {
            this.serverApplicationOptionHelper = serverApplicationOptionHelper;
            this.chosenOneRepository = chosenOneRepository;
            this.abonentContext = abonentContext;
        }
    }
}
