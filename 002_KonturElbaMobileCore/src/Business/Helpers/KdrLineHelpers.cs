/*
 * Extension helpers for KdrLine. They report whether a line came from an integration, give a
 * caption for an incoming filter value, and build short and full document names from the line's
 * type code and number. GetDocumentName expands type codes through a private lookup table, while
 * the very short name uses the code as stored.
 */
using System;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
	public static class KdrLineHelpers
	{
		public static bool IsIntegrated(this KdrLine kdrLine)
		{
			return kdrLine.FromBankIntegration || kdrLine.FromCashIntegration;
		}

		public static string GetKdrLineIncomingFilterTypeName(this KdrLineIncomingFilterType? data)
		{
			if (data != null)
			{
				switch ((KdrLineIncomingFilterType)data)
				{
					case KdrLineIncomingFilterType.All:
						return "Поступления и списания";
					case KdrLineIncomingFilterType.Credit:
						return "Списания";
					case KdrLineIncomingFilterType.Debit:
						return "Поступления";
				}
			}

			// Reached for null and for any value outside the three listed cases.
			throw new ArgumentOutOfRangeException(nameof(data), data, null);
		}

		public static string GetDocumentVeryShortname(this KdrLine kdrLine)
		{
			var typeCode = kdrLine.KdrDocumentTypeCode;
			// Example: code "ПКО" with number "7" gives "ПКО № 7". A number alone gives "№ 7", and
			// neither gives an empty string.
			if (typeCode.IsFilled() && kdrLine.DocumentNumber.IsFilled()) return typeCode + " № " + kdrLine.DocumentNumber;
			if (typeCode.IsFilled()) return typeCode;
			if (!kdrLine.DocumentNumber.IsFilled()) return "";
			return "№ " + kdrLine.DocumentNumber;
		}

		public static string GetDocumentName(this KdrLine kdrLine)
		{
			if (kdrLine.KdrDocumentTypeCode.IsFilled() && kdrLine.DocumentNumber.IsFilled()) return GetFullNameDocument(kdrLine.KdrDocumentTypeCode) + " № " + kdrLine.DocumentNumber;
			// Unlike the very short name, a number without a type code gives an empty string here.
			if (!kdrLine.KdrDocumentTypeCode.IsFilled()) return "";
			return GetFullNameDocument(kdrLine.KdrDocumentTypeCode) ?? "";
		}

		private static string GetFullNameDocument(string documentVeryShortName)
		{
			// Matching is exact and case-sensitive, so any unlisted code, including one with extra
			// spaces, is returned unchanged.
			switch (documentVeryShortName)
			{
				case "п.п.":
					return "Платежное поручение";
				case "инкас.":
					return "Инкассовое поручение";
				case "вз.нал.":
					return "Взнос наличными";
				case "б.орд.":
					return "Банковский ордер";
				case "м.орд.":
					return "Мемориальный ордер";
				case "товар.чек":
					return "Товарный чек";
				case "реестр":
					return "Реестр";
				case "к.чек":
					return "Кассовый чек";
				case "чек":
					return "чек";
				case "квитанция":
					return "Квитанция";
				case "Z-отч.":
					return "Z-отчёт";
				case "квит.сбер":
					return "Квитанция Сбербанка";
				case "к.ПКО":
					return "Квитанция к ПКО";
				case "чек.ордер":
					return "Чек-ордер";
				case "ПКО":
					return "Приходный кассовый ордер";
				case "РКО":
					return "Расходный кассовый ордер";
				default:
					return documentVeryShortName;
				}
		}
	}
}
