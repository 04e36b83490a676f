/*
 * Organization-owned named group of a given MobileGroupType, stored in the Group table. A
 * composite index on OrganizationId, then Type, serves per-organization lookups by group type.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.DomainModel.Groups
{
	[Table("Group")]
	public class Group : OrganizationEntity, IDefineIndexes<Group>
	{
		public string Name { get; set; }
		public MobileGroupType Type { get; set; }

		public void Define(IndexBuilder<Group> builder)
		{
			builder.Index(x => x.OrganizationId, x => x.Type);
		}
	}
}
