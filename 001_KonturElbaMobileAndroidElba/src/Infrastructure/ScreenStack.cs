/*
 * Implements the screen stack interface with two obsolete properties that both always return true.
 */
using Kontur.Elba.Mobile.Core.Infrastructure;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	public class ScreenStack : IScreenStack
	{
		[System.Obsolete]
		public bool IsDashboardExist => true;

		[System.Obsolete]
		public bool IsPinCodeExist => true;
	}
}
