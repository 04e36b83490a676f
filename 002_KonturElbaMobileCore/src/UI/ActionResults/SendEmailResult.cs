/*
 * Asks for an email to be composed; subject and text are optional and default to null.
 */
using System.Diagnostics.CodeAnalysis;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    [ExcludeFromCodeCoverage]
    public class SendEmailResult : IActionResult
    {
        public SendEmailResult(string email, string subject = null, string text = null)
        {
            Email = email;
            Subject = subject;
            Text = text;
        }

        public string Email { get; private set; }
        public string Subject { get; private set; }
        public string Text { get; private set; }
    }
}
