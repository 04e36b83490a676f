namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
	/// <summary>
	/// UseCards selects between the two representations: Cards when true, Patents otherwise.
	/// </summary>
	public class MobilePatents
	{
		public bool UseCards { get; set; }

		/// <summary>
		/// patent entities
		/// </summary>
		public MobilePatentEntity[] Patents { get; set; }

		/// <summary>
		/// patent entries
		/// </summary>
		public MobilePatentEntry[] Cards { get; set; }
	}
}
