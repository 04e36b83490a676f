/*
 * Lets the user pick files for document recognition from the camera, the gallery or files limited
 * to images, PDF and Doc types. The picker's callback sorts the chosen files into an alert, a
 * no-action result or null, and hands the usable files back through an out parameter. That
 * parameter is a captured local, so SelectFilesForDocument can return the files together with the
 * picker's action result.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Business.DocumentsRecognition
{
    public class DocumentRecognitionFileAppender
    {
        private readonly IDialogs dialogs;
        private readonly FileAttachFileType[] acceptedFileTypes = new[] { FileAttachFileType.Images, FileAttachFileType.Pdf, FileAttachFileType.Doc };

        public DocumentRecognitionFileAppender(IDialogs dialogs)
        {
            this.dialogs = dialogs;
        }

        public async Task<Result> SelectFilesForDocument()
        {
            FileAttachResult[] successFiles = null;
            // If the callback never runs, successFiles stays null and Result.Files is null.
            var actionResult = await dialogs.NewImagesMultiselect().WithCamera(true).WithGallery(true, true).WithFiles(true, acceptedFileTypes).WithAction(files =>
                SelectFilesForDocumentResult(files, out successFiles)
            )
            .ShowAsync();

            return new Result { Files = successFiles, ActionResult = actionResult };
        }

        /// <summary>
        /// Checks run in order: wrong format, then read errors, then size, then nothing left, with
        /// null meaning proceed. With one successful file of an accepted type and one of another
        /// type, the second is dropped and the first passes. With one failed and one successful
        /// file, the error alert wins even though successFiles already holds the good file.
        /// </summary>
        private IActionResult SelectFilesForDocumentResult(FileAttachResult[] files, out FileAttachResult[] successFiles)
        {
            string[] acceptedExtensions = acceptedFileTypes.SelectMany(x => x.GetExtensions()).ToArray();
            bool isError = files.Any(x => x.IsFailed || x.IsEmpty);
            bool isLarge = files.Any(x => x.IsLarge);
            successFiles = files.Where(x => x.IsSuccess).ToArray();
            string[] errors = files.Where(x => x.AttachStatus != FileAttachResult.Status.Success && x.ErrorMessage.IsFilled()).Select(x => x.ErrorMessage).ToArray();
            // Used when no file carries its own error text.
            string errorMessage = errors.Any() ? string.Join("\n", errors) : "Попробуйте снова";

            // Fires only when every successful file has an unaccepted extension; successFiles is
            // left unfiltered on this path.
            if (successFiles.Any() && successFiles.All(x => !x.FileName.FileNameExtensionOfAny(acceptedExtensions)))  // выбраны только не доступные типы 
                return new AlertActionResult(new AlertData("Выбраны файлы неверного формата", errorMessage));

            successFiles = successFiles.Where(x => x.FileName.FileNameExtensionOfAny(acceptedExtensions)).ToArray(); // выбраны и доступные и не доступные - позволяем загружать доступные типы

            if (isError)  // ошибка чтения файлов
                return new AlertActionResult(new AlertData("Не получается отправить файл", errorMessage));

            if (isLarge)  // превышен размер общий
                return new AlertActionResult(new AlertData("Не получается отправить файл больше 100 Мб", "Загрузите файл меньшего размера"));

            // Reached when no accepted successful file remains and no file failed, was empty or
            // was too large.
            if (!successFiles.Any())  // пользователь не выбрал ни одного файла
                return NoActionResult.Instance;
            return null;
        }

        public class Result
        {
            public FileAttachResult[] Files { get; set; }

            public IActionResult ActionResult { get; set; }
        }
    }
}
