using System;

namespace Kontur.Elba.Mobile.Core.Helpers
{
	/// <summary>
	/// The delay before the given retry, counted from 0.
	/// </summary>
	public delegate TimeSpan DelayStrategy(int retry);
}
