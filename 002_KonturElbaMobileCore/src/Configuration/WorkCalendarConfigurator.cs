using Kontur.Elba.Xamarin.DataContracts.CrossplatformWorkCalendar;
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.Core.Configuration
{
    public class WorkCalendarConfigurator : IServiceConfigurator<CrossplatformWorkCalendarService>
    {
        public void Configure(ConfigurationContext context, ServiceConfigurationBuilder<CrossplatformWorkCalendarService> builder)
        {
            // The calendar items come from the file embedded in the data contracts, read by the service's own factory.
            builder.Bind(new CrossplatformWorkCalendarService.Factory().Create());
        }
    }
}
