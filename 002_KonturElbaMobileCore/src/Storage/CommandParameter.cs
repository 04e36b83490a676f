/*
 * Describes one query condition: a column, a value and a comparison operator, or, through the
 * single-string constructor, raw request text that takes no placeholder.
 */
namespace Kontur.Elba.Mobile.Core.Storage
{
	public class CommandParameter
	{
		public string Column { get; private set; }
		public object Value { get; private set; }
		public string ComparingMethod { get; private set; }
		public bool NeedPlaceholder { get; private set; }
		public CommandParameter(string column, object value, string comparingMethod = "=", bool needPlaceholder = true)
		{
			Column = column;
			Value = value;
			ComparingMethod = comparingMethod;
			NeedPlaceholder = needPlaceholder;
		}
		public CommandParameter(string request)
		{
			Column = "";
			Value = "";
			ComparingMethod = request;
			NeedPlaceholder = false;
		}
	}
}
