/*
 * Confirmation screen after a recovery request. Init stores the login, and Text embeds it in a
 * multi-line message that a recovery link was sent.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class RecoverPasswordCompleteViewModel : ElbaViewModel, IInitableModel<string>
    {
        public string Login { get; set; }

        public string Text
        {
            get { return $"На адрес\n{Login}\nотправлено сообщение с ссылкой\nдля восстановления пароля."; }
        }

        public void Init(string login)
        {
            Login = login;
        }
    }
}
