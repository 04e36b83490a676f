/*
 * Contract that supplies the application's version as a string.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Common
{
	public interface IApplicationInfo
	{
		String GetVersion();
	}
}
