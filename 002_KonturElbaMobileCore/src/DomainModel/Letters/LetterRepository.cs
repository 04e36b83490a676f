/*
 * Reads letters for the current organization and marks incoming ones read, saving locally before
 * pushing a command to the server.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;

namespace Kontur.Elba.Mobile.Core.DomainModel.Letters
{
	public class LetterRepository
	{
		private readonly IOrganizationScope organizationScope;
		private readonly IServer server;

		public LetterRepository(IOrganizationScope organizationScope, IServer server)
		{
			this.organizationScope = organizationScope;
			this.server = server;
		}

		/// <summary>
		/// Pages through one direction, newest first; with pages of 20, skip 20 and take 20 return
		/// letters 21 to 40.
		/// </summary>
		public Letter[] GetLetters(int skip, int take, bool incoming)
		{
			return organizationScope.Select<Letter>()
									.Where(p => p.IsIncoming == incoming)
									.OrderByDescending(x => x.Date)
									.Skip(skip)
									.Take(take)
									.ToArray();
		}

		public Letter GetById(Guid id)
		{
			return organizationScope.GetByIdOrDefault<Letter>(id);
		}

		public void MarkAsRead(Letter letter)
		{
			// Letters already read and outgoing letters are left alone, so a repeated call pushes
			// no duplicate command.
			if (letter.Read || !letter.IsIncoming)
				return;

			letter.Read = true;
			organizationScope.Save(letter);
			server.Push(new MarkAsReadLetterCommand(letter.Id));
		}
	}
}
