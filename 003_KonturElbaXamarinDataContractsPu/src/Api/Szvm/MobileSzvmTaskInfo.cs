using System.Collections.Generic;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm
{
    /// <summary>
    /// Report task state for the employee list. It uses public fields, not properties, which
    /// matters for the serializer.
    /// </summary>
    public class MobileSzvmTaskInfo
    {
        public enum TaskStatus
        {
            /// <summary>
            /// Все успешёшки
            /// </summary>
            Success = 1,
            /// <summary>
            /// Кошерные не смогли отправить отчет в нужном формате
            /// </summary>
            EvrikaIsUnavailable = 2,
            /// <summary>
            /// У нас какие-то проблемы (ничего сеерьезного)
            /// </summary>
            CommonError = 100,

            TaskHasNoEmployees = 101,

            ReadyToSend = Success,
            SzvmProcessError = CommonError,
        }

        public class Employee
        {
            public string Name;
            public string Surname;
            public string Patronymic;
        }

        public class ErrorInfo
        {
            public string Title;
            public string AdditionalDescription;
        }

        public TaskStatus Status;
        public string Phone;
        /// <summary>
        /// Employees is a lazy IEnumerable and may be null; enumerate it once and guard against
        /// null.
        /// </summary>
        public IEnumerable<Employee> Employees;
        public ErrorInfo Error;
    }
}
