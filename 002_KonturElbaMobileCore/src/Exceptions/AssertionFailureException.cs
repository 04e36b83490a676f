/*
 * ElbaException subtype whose only constructor passes its text to the base.
 */
namespace Kontur.Elba.Mobile.Core.Exceptions
{
	public class AssertionFailureException : ElbaException
	{
		public AssertionFailureException(string developerText)
			: base(developerText)
		{
		}
	}
}
