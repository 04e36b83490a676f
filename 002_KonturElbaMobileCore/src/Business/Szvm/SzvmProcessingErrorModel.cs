/*
 * Sets up a modal SZVM processing-error screen from SzvmProcessingErrorModelInputData. Init sets
 * the heading and text, using a default pair when both are empty, and decides whether the bottom
 * text or the bottom button shows. It also records in the static NeedRestartSzvmProcess whether
 * the behavior is RestartError. The bottom button only closes the screen, and Output returns null.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Szvm
{
    /// <summary>
    /// Экран ошибки в процессе обработки: авторизация, загрузка документов и сведений, готовность и др. для СЗВМ
    /// </summary>
    public class SzvmProcessingErrorModel : ElbaViewModel, IInitableModel<SzvmProcessingErrorModelInputData>, IModalPage
    {
        public override string Title => "Отчётность";

        /// <summary>
        /// The flag is static, so it is shared by every instance and each Init overwrites it, with
        /// the last screen initialized deciding its value.
        /// </summary>
        public static bool NeedRestartSzvmProcess { get; set; }

        public string Heading { get; private set; }

        public string Text { get; private set; }

        public bool ShowBottomText { get; private set; }

        public bool ShowBottomButton { get; private set; }

        public string ButtonText { get; private set; }
        
        /// <inheritdoc />
        public void Init(SzvmProcessingErrorModelInputData inputData)
        {
            // The default applies only when both are empty, and it is written back into the
            // caller's inputData. With a heading alone, Text stays empty and ShowBottomText is
            // false.
            if (StringHelpers.IsNotFilled(inputData.Heading) && StringHelpers.IsNotFilled(inputData.Text))
            {
                inputData.Heading = "Что-то пошло не так";
                inputData.Text = "Попробуйте отправить отчёт снова через 30 минут";
            }

            Heading = inputData.Heading;
            Text = inputData.Text;
            ShowBottomText = StringHelpers.IsFilled(inputData.Text);
            NeedRestartSzvmProcess = inputData.Behavior == SzvmProcessingErrorBehavior.RestartError;
   
            // ResendSms hides the bottom text even when Text is filled. For other behaviors
            // ShowBottomButton keeps its default false and ButtonText stays null.
            if (inputData.Behavior == SzvmProcessingErrorBehavior.ResendSms)
            {
                ButtonText = "Ввести код ещё раз";
                ShowBottomButton = true;
                ShowBottomText = false;
            }
        }

        /// <inheritdoc />
        public IActionResult BottomButtonClick()
        {
            // The screen closes whatever behavior it was initialized with.
            return new CloseScreenActionResult();
        }

        /// <inheritdoc />
        public object Output()
        {
            return null;
        }
    }
}
