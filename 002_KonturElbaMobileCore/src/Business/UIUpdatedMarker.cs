/*
 * Tracks, per registered consumer id, whether that consumer needs to refresh its UI;
 * SetNeedToUpdate marks every id at once and each consumer clears only its own flag. All access
 * goes through one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Business
{
	public class UIUpdatedMarker
	{
		private readonly Dictionary<Guid, bool> needToUpdate = new Dictionary<Guid, bool>();
		private readonly object lockObject = new object();

		public Guid Register()
		{
			lock (lockObject)
			{
				var guid = Guid.NewGuid();
				// A newly registered id starts as needing an update.
				needToUpdate.Add(guid, true);
				return guid;
			}
		}

		public void SetNeedToUpdate()
		{
			lock (lockObject)
			{
				foreach (var guid in needToUpdate.Keys.ToArray())
				{
					needToUpdate[guid] = true;
				}
			}
		}

		public void SetNotNeedToUpdate(Guid guid)
		{
			lock (lockObject)
			{
				needToUpdate[guid] = false;
			}
		}

		public bool IsNeedToUpdate(Guid guid)
		{
			lock (lockObject)
			{
				// Reading an id that was never registered throws, because the dictionary indexer
				// is used without a lookup check.
				return needToUpdate[guid];
			}
		}
	}
}
