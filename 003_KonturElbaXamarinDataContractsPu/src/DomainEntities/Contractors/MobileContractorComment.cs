/*
 * A dated comment on a contractor, identified by Guid, with its text, author and comment state.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors
{
	public class MobileContractorComment
	{
		public Guid Id { get; set; }

		public DateTime Date { get; set; }

		public string Text { get; set; }

		public MobileAuthor Author { get; set; }

		public StateComment StateComment { get; set; }
	}
}
