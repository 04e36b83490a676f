/*
 * Turns a ShareResult into an Android send intent and shows a chooser for it on the UI thread.
 * With no files, the intent is plain text. With files, the MIME type comes from the first file's
 * extension, and each file path is converted to a content URI through ElbaFileProvider. One file
 * is sent with ActionSend and several with ActionSendMultiple, both granting the receiver read
 * permission on those URIs. Subject, text and email are added only when present, and the chooser
 * title falls back to a default when Title is null.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.Screens;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class ShareResultExecutor : IActionResultExecutor<ShareResult>
    {
        private readonly IUiThread UIThread;

        public ShareResultExecutor(IUiThread uiThread)
        {
            UIThread = uiThread;
        }

        public void Execute(ShareResult actionResult)
        {
            UIThread.Invoke(
                () =>
                {
                    var intent = new Intent(Intent.ActionSend);
                    // Only the first file decides the MIME type, so mixed file types are all
                    // shared under that one type.
                    if (!actionResult.FilePath.IsEmpty())
                    {
                        var fileExtension = StringHelpers.GetFileExtension(actionResult.FilePath.FirstOrDefault());
                        // MimeTypeMap returns null for an unknown extension, which leaves the
                        // intent without a type.
                        intent.SetType(MimeTypeMap.Singleton.GetMimeTypeFromExtension(fileExtension));
                    }
                    else
                    {
                        intent.SetType("text/plain");
                    }

                    if (!actionResult.Subject.IsEmpty())
                        intent.PutExtra(Intent.ExtraSubject, actionResult.Subject);

                    if (actionResult.Text.IsFilled())
                        intent.PutExtra(Intent.ExtraText, actionResult.Text);

                    // ExtraEmail expects a string array, so the single address is wrapped in one.
                    if (actionResult.Email.IsFilled())
                        intent.PutExtra(Intent.ExtraEmail, new[] { actionResult.Email });
                    
                    if (! actionResult.FilePath.IsEmpty())
                    {
                        // More than one file switches the action to ActionSendMultiple with a list
                        // of URIs, while exactly one file keeps ActionSend with a single stream.
                        if (actionResult.FilePath.Length > 1)
                        {
                            var uriList = new List<IParcelable>();

                            foreach (var file in actionResult.FilePath)
                            {
                                uriList.Add(ElbaFileProvider.GetPublicPath(file));
                            }

                            intent.SetAction(Intent.ActionSendMultiple)
                                .PutParcelableArrayListExtra(Intent.ExtraStream, uriList)
                                .SetFlags(ActivityFlags.GrantReadUriPermission);
                        }
                        else
                        {
                            intent.SetAction(Intent.ActionSend)
                                .PutExtra(Intent.ExtraStream, ElbaFileProvider.GetPublicPath(actionResult.FilePath.FirstOrDefault()))
                                .SetFlags(ActivityFlags.GrantReadUriPermission);
                        }
                    }
                    
                    var context = ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity);
                    // When Title is null, a fixed default chooser title is used.
                    context.StartActivity(Intent.CreateChooser(intent, actionResult.Title ?? "Отправить"));
                });
        }
    }
}
