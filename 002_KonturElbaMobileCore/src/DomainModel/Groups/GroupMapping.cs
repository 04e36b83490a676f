/*
 * Links an entity, through EntityId, to a group of a given type within an organization; GroupId is
 * nullable.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.DomainModel.Groups
{
	[Table("GroupMapping")]
	public class GroupMapping : OrganizationEntity
	{
		public MobileGroupType Type { get; set; }
		public Guid? GroupId { get; set; }
		public Guid EntityId { get; set; }
	}
}
