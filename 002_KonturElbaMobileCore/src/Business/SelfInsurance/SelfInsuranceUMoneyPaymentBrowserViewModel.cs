/*
 * Backs the modal browser that opens one ЮMoney payment. It exposes the payment URL and a form
 * body built from the payment's FormData, and reports true as its output so the list screen marks
 * the payment paid.
 */
using System.Text;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    ///<summary>
    ///<para>Загружает код страницы с удаленного сервера, где происходит оплата.</para>
    /// </summary>
    public class SelfInsuranceUMoneyPaymentBrowserViewModel : ElbaViewModel, IInitableModel<SelfInsuranceUMoneyPaymentBrowserViewModel.InitData>, IModalPage
    {
        public override string Title => "Загрузка...";
        private MobileSelfInsuranceUMoneyPayment Payment { get; set; }

        public string Url => Payment.Url;

        public void Init(InitData data)
        {
            Payment = data.Payment;
        }

        /// <summary>
        /// Joins the pairs as key=value separated by "&amp;", appending keys and values as they
        /// are. For example, pairs a=1 and b=2 give "a=1&amp;b=2". The flag stops a separator from
        /// being written before the first pair, and empty FormData yields an empty string.
        /// </summary>
        public string GetPostData()
        {
            var postData = new StringBuilder();
            var first = false;
            foreach (var item in Payment.FormData)
            {
                if (!first)
                {
                    first = true;
                }
                else
                {
                    postData.Append("&");
                }

                postData.Append(item.Key + "=" + item.Value);
            }

            return postData.ToString();
        }

        public object Output()
        {
            return true;
        }

        public class InitData
        {
            public MobileSelfInsuranceUMoneyPayment Payment { get; }

            public InitData(MobileSelfInsuranceUMoneyPayment payment)
            {
                Payment = payment;
            }
        }
    }
}
