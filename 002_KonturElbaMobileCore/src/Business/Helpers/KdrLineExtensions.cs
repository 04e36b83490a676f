/*
 * Turns money forms and the direction of a KdrLine into Russian captions for display. All three
 * GetDativeFormOfMoneyName overloads funnel into the nullable one, where a null form stands for
 * bank and cash together. GetDetailCaption joins the direction word with that caption in lower
 * case.
 */
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
	public static class KdrLineExtensions
	{
		public static string GetDativeFormOfMoneyName(this MobileFormOfMoney formOfMoney, MobileLegalFormType legalForm)
		{
			// Casts to the nullable type so that the single switch below serves both overloads.
			return GetDativeFormOfMoneyName((MobileFormOfMoney?)formOfMoney, legalForm);
		}

		public static string GetDativeFormOfMoneyName(this MobileFormOfMoney? formOfMoney, MobileLegalFormType legalForm)
		{
			if (formOfMoney != null)
			{
				switch ((MobileFormOfMoney)formOfMoney)
				{
					case MobileFormOfMoney.Bank:
						return "По банку";
					case MobileFormOfMoney.Cash:
						// The cash wording depends on the legal form: Ip gets one label, and every
						// other form gets the other.
						if (legalForm == MobileLegalFormType.Ip) return "Наличные";
						return "По кассе";
					case MobileFormOfMoney.Other:
						return "Другое";
					default:
						return "Другое";
				}
			}

			// A null form means no single form is chosen, and the combined caption again differs
			// only for Ip.
			if (legalForm == MobileLegalFormType.Ip)
			{
				return "По банку и наличные";
			}

			return "По банку и кассе";
		}

		public static string GetDativeFormOfMoneyName(this KdrLine kdrLine, MobileLegalFormType legalForm)
		{
			return GetDativeFormOfMoneyName(kdrLine.FormOfMoney, legalForm);
		}

		public static string GetDetailCaption(this KdrLine kdrLine, MobileLegalFormType legalForm)
		{
			// Example: a credit line paid by bank gives "Списание" + " " + "по банку", that is
			// "Списание по банку".
			return GetCreditName(kdrLine) + " " + kdrLine.GetDativeFormOfMoneyName(legalForm).ToLower();
		}

		public static string GetTitle(this MobileFormOfMoney formOfMoney)
		{
			switch (formOfMoney)
			{
				case MobileFormOfMoney.Bank:
					return "Банк";
				case MobileFormOfMoney.Cash:
					return "Касса";
				case MobileFormOfMoney.Other:
					return "Прочее";
				// Unlisted enum values yield an empty title instead of throwing.
				default:
					return "";
			}
		}

		public static string GetDativeTitle(this MobileFormOfMoney formOfMoney)
		{
			switch (formOfMoney)
			{
				case MobileFormOfMoney.Bank:
					return "Банку";
				case MobileFormOfMoney.Cash:
					return "Кассе";
				case MobileFormOfMoney.Other:
					return "Прочему";
				default:
					return "";
			}
		}

		private static string GetCreditName(this KdrLine kdrLine)
		{
			return kdrLine.IsCredit? "Списание" : "Поступление";
		}

		public static string GetCreditNameGenetive(this KdrLine kdrLine)
		{
			return kdrLine.IsCredit ? "Списания" : "Поступления";
		}
	}
}
