/*
 * Helpers for recognized documents: get the document type, get the recognition result state, and
 * turn recognition UI and result states into Russian status captions.
 */
namespace Kontur.Elba.Mobile.Core.Helpers
{
    using System;

    using Kontur.Elba.Mobile.Core.DomainModel.Documents;
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

    public static class RecognitionDocumentsHelpers
    {
        /// <summary>
        /// Russian text asking the user to check the highlighted fields.
        /// </summary>
        public const string WarningTextInRecognition = "Проверьте подсвеченные поля";

        public static MobileDocumentType GetRecognizedDocumentType(this RecognizedDocument document)
        {
            // Uses the type of the attached entity, and falls back to Info.DocumentType when
            // Document or its Entity is null; Info itself is not checked for null.
            return document.Document?.Entity?.Type ?? document.Info.DocumentType;
        }

        public static MobileDocumentRecognitionResultState? GetRecognizedState(this RecognizedDocument document)
        {
            return document.Info.ResultState;
        }

        /// <summary>
        /// Recognition gives "recognition in progress" and QueueChecker gives "waiting to be
        /// saved". Once recognition is complete, Ok gives "waiting to be added",
        /// NotAllFieldsMatched and WrongFormat both give "waiting for review", and Failed gives
        /// "not recognized". Any other UiState, or a null or other ResultState in the complete
        /// case, throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetRecognitionStateCaption(this MobileDocumentRecognitionInfo info)
        {
            switch (info.UiState)
            {
                case MobileDocumentRecognitionUiState.Recognition:
                    return "Идёт распознавание";
                case MobileDocumentRecognitionUiState.QueueChecker:
                    return "Ждёт сохранения";
                case MobileDocumentRecognitionUiState.CompleteRecognition:
                    switch (info.ResultState)
                    {
                        case MobileDocumentRecognitionResultState.Ok:
                            return "Ждёт добавления";
                        case MobileDocumentRecognitionResultState.NotAllFieldsMatched:
                        case MobileDocumentRecognitionResultState.WrongFormat:
                            return "Ждёт проверки";
                        case MobileDocumentRecognitionResultState.Failed:
                            return "Не распознано";
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
