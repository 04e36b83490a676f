/*
 * Key/value row in the ChosenOnes table, optionally tied to an abonent, organization or user
 * through nullable ids.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.DomainModel.Groups
{
	[Table("ChosenOnes")]
	public class ChosenOne : Entity
	{
		public Guid? AbonentId { get; set; }
		public Guid? OrganizationId { get; set; }
		public Guid? UserId { get; set; }
		public string Key { get; set; }
		public string Value { get; set; }
	}
}
