/*
 * Plain exception type with a parameterless and a message-only constructor.
 */
using System;
 
namespace Kontur.Elba.Mobile.Core.Exceptions
{
	public class ApiRestrictionsException : Exception
	{
		public ApiRestrictionsException() { }
		public ApiRestrictionsException(string message) : base(message) { }
	}
}
