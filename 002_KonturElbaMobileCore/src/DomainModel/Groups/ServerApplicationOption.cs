/*
 * Key/value option row in the ServerApplicationOptions table, with both parts stored as plain
 * strings.
 */
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.DomainModel.Groups
{
	[Table("ServerApplicationOptions")]
	public class ServerApplicationOption : Entity
	{
		public string Key { get; set; }
		public string Value { get; set; }
	}
}
