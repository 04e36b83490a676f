/*
 * Describes a share of text or files, built only through the static factories. Each factory sets
 * its own subset of properties and leaves the rest null.
 */
using System.Diagnostics.CodeAnalysis;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    [ExcludeFromCodeCoverage]
    public class ShareResult : IActionResult
    {
        public string[] FilePath { get; private set; }
        public string Text { get; private set; }
        public string Email { get; private set; }
        public string[] Subject { get; private set; }

        /// <summary>
        /// Leaves FilePath and Title null.
        /// </summary>
        public static ShareResult ShareText(string text, string[] subject = null, string email = null)
        {
            return new ShareResult 
            { 
                Subject = subject,
                Text = text, 
                Email = email
            };
        }
        
        /// <summary>
        /// Takes arrays as given and leaves Text and Title null.
        /// </summary>
        public static ShareResult ShareFile(string[] fileName, string[] subject, string email)
        {
            return new ShareResult
            {
                Subject = subject,
                FilePath = fileName,
                Email = email
            };
        }
    
        /// <summary>
        /// Wraps the single file and any subject in one-element arrays. This is the only factory
        /// that sets Title, and it leaves Email null.
        /// </summary>
        public static ShareResult ShareFile(string fileName, string subject = null, string title = null)
        {
            return new ShareResult
            {
                Subject = subject == null ? null : new []{ subject }, 
                FilePath = new []{ fileName},
                Title = title
            };
        }

        /// <summary>
        /// The title of the chooser the share opens; null leaves the usual one.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Returns the same array unchanged.
        /// </summary>
        public static ShareResult[] ShareFiles(ShareResult[] results)
        {
            return results;
        }
    }
}
