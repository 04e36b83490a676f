/*
 * Saves a letter, or marks a letter as read within an organization.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Letters;

namespace Kontur.Elba.Mobile.Core.Api.Letters
{
	public interface ILettersApi
	{
		Task Save(Letter letter);
		Task MarkAsRead(Guid letterId, Guid organizationId);
	}
}
