// Stand-in for the app's backend server: the payment reference lists, read from the data file PaymentReferences.json.
using System.IO;
using System.Reflection;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace StubServer
{
	/// <summary>
	/// The operation types and the payment document types the money editor offers: the keys the app's own code names,
	/// by form of money (0 bank, 1 cash) and direction, with the flags that steer its fields. The file ships inside the
	/// server's assembly.
	/// </summary>
	public static class PaymentReferences
	{
		public static MobilePaymentReferences Load()
		{
			using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PaymentReferences.json"))
			using (var reader = new StreamReader(stream))
				return Json.Deserialize<MobilePaymentReferences>(reader.ReadToEnd());
		}
	}
}
