using System.Collections.Generic;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm
{
	/// <summary>
	/// A separate task-info shape with its own statuses and its own employee record (Fio plus
	/// PolicyNumber).
	/// </summary>
	public class MobileSzvmTaskInfoDss
	{
		public enum TaskStatus
		{
			/// <summary>
			/// Все успешёшки
			/// </summary>
			Success = 1,

            /// <summary>
            /// Отсутствует адрес или краткое наименование
            /// </summary>
			Error = 2,

			/// <summary>
			/// Отсутствует клиентский код или фонд для какого-то сотрудника
			/// </summary>
			Warning = 3,

			/// <summary>
			/// RequisitesWarning has no description; treat it as a distinct status from Warning.
			/// </summary>
			RequisitesWarning = 4,

			Waiting = 5,

			Done = Success,
			Ok = Success,
			RequisitesError = RequisitesWarning,
        }

        public class Employee
		{
            public string Fio;

            public string PolicyNumber;
		}

        public class ErrorInfo
        {
            public string Title;
            public string AdditionalDescription;
        }

        public TaskStatus Status;
        
        public IEnumerable<Employee> Employees;

        public ErrorInfo Error;
    }
}
