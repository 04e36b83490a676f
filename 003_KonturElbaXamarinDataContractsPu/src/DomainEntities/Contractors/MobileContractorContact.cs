/*
 * One contact person of a contractor, identified by Guid, with name, position, phone and email.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors
{
	public class MobileContractorContact
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public string RepresentativePost { get; set; }

		public string Phone { get; set; }

		public string Email { get; set; }
	}
}
