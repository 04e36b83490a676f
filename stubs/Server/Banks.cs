// Stand-in for the server's bank directory (the banks a search by BIK or name finds), read from banks.tsv.
using System;
using System.IO;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace StubServer
{
	/// <summary>
	/// The bank directory, read from banks.tsv beside this file (BIK, name, city, correspondent
	/// account; one bank a line).
	/// </summary>
	public class BankDirectory
	{
		private const int Limit = 20;
		private readonly MobileBankInfo[] banks;

		public BankDirectory()
		{
			using (var stream = typeof(BankDirectory).Assembly.GetManifestResourceStream("StubServer.banks.tsv"))
			using (var reader = new StreamReader(stream))
				banks = reader.ReadToEnd()
					.Split('\n')
					.Select(x => x.TrimEnd('\r').Split('\t'))
					.Where(x => x.Length == 4 && !x[0].StartsWith("#"))
					.Select(x => new MobileBankInfo { Bik = x[0], Name = x[1], City = x[2], CityType = "0", CorrAccount = x[3] })
					.ToArray();
		}

		/// <summary>Digits find banks whose BIK starts with them; other text, banks whose name holds it.</summary>
		public MobileBankInfo[] Find(string pattern)
		{
			pattern = (pattern ?? "").Trim();
			if (pattern.Length == 0)
				return new MobileBankInfo[0];
			var byBik = pattern.All(char.IsDigit);
			return banks
				.Where(x => byBik ? x.Bik.StartsWith(pattern) : x.Name.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0)
				.Take(Limit)
				.Select(x => Json.Copy(x))
				.ToArray();
		}
	}

	public partial class ServerState
	{
		public BankDirectory Banks { get; } = new BankDirectory();
	}
}
