/*
 * Helpers for VAT (NDS) rates. They give a display title for each rate, the rates offered for a
 * document date, and VAT amounts computed from the NdsRate fraction table and rounded by
 * RoundWithCopeks.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business
{
    public static class NdsHelpers
    {
        public static readonly DateTime Nds20Date = new DateTime(2019, 01, 01);

        /// <summary>
        /// Offered for documents dated before Nds20Date.
        /// </summary>
        private static readonly MobileNdsRate[] NdsBefore2019 =
        {
            MobileNdsRate.Without,
            MobileNdsRate.Ndsp10,
            MobileNdsRate.Ndsp18,
            MobileNdsRate.Zero
        };

        private static readonly MobileNdsRate[] NdsAfter2019 =
        {
            MobileNdsRate.Without,
            MobileNdsRate.Ndsp20,
            MobileNdsRate.Zero
        };

        /// <summary>
        /// Fractions used in the amount math; a rate missing from this table makes the lookup throw
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<MobileNdsRate, decimal> NdsRate = new Dictionary<MobileNdsRate, decimal>
         {
             { MobileNdsRate.Without, 0 },
             { MobileNdsRate.Ndsp18, 0.18m },
             { MobileNdsRate.Ndsp10, 0.1m },
             { MobileNdsRate.Zero, 0 },
             { MobileNdsRate.Ndsp20, 0.2m },
         };

        public static string GetTitle(this MobileNdsRate nds)
        {
            switch (nds)
            {
                case MobileNdsRate.Without:
                    return "Без НДС";
                case MobileNdsRate.Zero:
                    return "НДС 0%";
                case MobileNdsRate.Ndsp10:
                    return "НДС 10%";
                case MobileNdsRate.Ndsp18:
                    return "НДС 18%";
                case MobileNdsRate.Ndsp20:
                    return "НДС 20%";
                default:
                    // Any enum value without a listed title throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A null date gets the newer rate set, the same as any date on or after Nds20Date.
        /// </summary>
        public static MobileNdsRate[] GetListByDocumentDate(DateTime? date)
        {
            if (date.HasValue && date < Nds20Date)
                return NdsBefore2019;

            return NdsAfter2019;
        }

        /// <summary>
        /// Extracts the VAT already contained in a gross sum: sum − sum / (1 + rate). Example: 120
        /// at Ndsp20 gives 120 − 100 = 20. A null sum gives 0.
        /// </summary>
        public static decimal GetNdsPart(this decimal? sum, MobileNdsRate mobileNdsRate)
        {
            return sum.HasValue
                ? (sum.Value - (sum.Value/(1 + NdsRate[mobileNdsRate]))).RoundWithCopeks()
                : 0;
        }

        /// <summary>
        /// Adds VAT on top of a net sum: sum + sum × rate. Example: 100 at Ndsp20 gives 120. A null
        /// sum gives 0.
        /// </summary>
        public static decimal GetSumWithNds(decimal? sum, MobileNdsRate mobileNdsRate)
        {
            return sum.HasValue
                ? (sum.Value + sum.Value * NdsRate[mobileNdsRate]).RoundWithCopeks()
                : 0;
        }

        public static string GetNdsPartText(decimal? sum, MobileNdsRate mobileNdsRate)
        {
            // The decimal is formatted with the current culture, and any '.' is then replaced by
            // ','.
            return GetNdsPart(sum, mobileNdsRate).ToString().Replace(".", ",");
        }
    }
}
