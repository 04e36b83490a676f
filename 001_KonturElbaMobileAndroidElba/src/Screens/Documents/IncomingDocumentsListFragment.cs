using Android.Support.V7.App;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.ModelBinding.View;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    /// <summary>
    /// Список входящих документов
    /// </summary>
    public class IncomingDocumentsListFragment : DocumentsListFragment<IncomingDocumentsListViewModel>
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public IncomingDocumentsListFragment(ViewContext viewContext, AppCompatActivity supportActivity)
            : base(viewContext, supportActivity)
        {
        }
    }
}
