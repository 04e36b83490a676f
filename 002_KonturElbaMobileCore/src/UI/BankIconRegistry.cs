/*
 * Resolves a bank account to an icon resource name of the form logo_<key>, falling back to
 * logo_nobank. The lookup runs in three stages: a matching automation type, then the account's BIK
 * found in an entry's BIK text, then an entry name contained in the upper-cased bank name. Each
 * stage takes the first match in registry order, so entry order decides between fragments that
 * both occur in one bank name. The table is built once through ImagesCollection.Add, one call per
 * brace group.
 */
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Mobile.Core.UI
{
    public static class BankIconRegistry
    {
        /// <summary>
        /// Each entry gives a name fragment, an image key, optional space-separated BIKs and an
        /// optional automation type. Name fragments are upper case, and some include quotes that
        /// must appear in the bank name too.
        /// </summary>
        private static readonly IEnumerable<BankImage> registry = new ImagesCollection
        {
            { "_NOT_", "elba", "_NOT_", MobileBankAccountAutomationType.Embedded },
            { "ТИНЬКОФФ", "tinkoff", "044583974" },
            { "МОДУЛЬБАНК", "modulbank", "043469751" },
            { "АЛЬФА-БАНК", "alfa" },
            { "ТОЧКА", "tochka", "044583999 044525797" },
            { "СБЕРБАНК", "sber" },
            { "БАНК24", "24" },
            { "АБСОЛЮТ БАНК", "absolut" },
            { "АК БАРС", "akbars" },
            { "АВАНГАРД", "avangard" },
            { "\"БИНБАНК", "binbank" },
            { "ЦЕНТР-ИНВСЕТ", "centr-invest" },
            { "ЧЕЛИНДБАНК", "chelindbank" },
            { "ЧЕЛЯБИНВЕСТБАНК", "chelyabinvest" },
            { "\"ДАЛЬНЕВОСТОЧНЫЙ БАНК", "dalnevostochnii" },
            { "ЭКСПРЕСС-ВОЛГА", "express_volga" },
            { "ГАЗЕНЕРГОБАНК", "gazenergobank" },
            { "\"ГОРОД\"", "gorod" },
            { "ГАЗПРОМБАНК", "gpb" },
            { "ХАНТЫ-МАНСИЙСКИЙ", "hm" },
            { "\"ИНБАНК\"", "inbank" },
            { "\"ИРС\"", "irs" },
            { "КОЛЬЦО УРАЛА", "kolco-urala" },
            { "МАСТЕР-БАНК", "masterbank" },
            { "\"МДМ", "mdm" },
            { "МОСКОВСКИЙ ИНДУСТРИАЛЬНЫЙ", "MINB" },
            { "МОСКОМПРИВАТ", "moskom_privat" },
            { "БАНК МОСКВЫ", "moskvi" },
            { "МОСОБЛБАНК", "mosobl" },
            { "НЕЙВА", "neiva" },
            { "НОМОС", "nomos-bank" },
            { "ГУ БАНКА", "grkc_banka_rossii" },
            { "ОТКРЫТИЕ", "otkritie" },
            { "ОТП БАНК", "otp" },
            { "ПЕТРОКОММЕРЦ", "petrokomerc" },
            { "ПРОБИЗНЕСБАНК", "probiznes" },
            { "ПРОМСВЯЗЬБАНК", "promsvyaz" },
            { "РАЙФФАЙЗЕНБАНК", "raiffaizen" },
            { "РОСБАНК", "rosbank" },
            { "РОССЕЛЬХОЗБАНК", "rosselhoz" },
            { "СКБ-БАНК", "skb" },
            { "СМП БАНК", "smp" },
            { "СОБИНБАНК", "sobinbank" },
            { "\"ТРАСТ\"", "trust" },
            { "УБРИР", "ubrir" },
            { "ЮНИКРЕДИТ", "unicredit" },
            { "УРАЛСИБ", "uralsib" },
            { "УРАЛТРАНСБАНК", "uraltrans" },
            { "ВОЗРОЖДЕНИЕ", "vozrozhdenie" },
            { "ВТБ 24", "vtb24" },
            { "ВУЗ-БАНК", "vuz" },
            { "ЗАПСИБКОМБАНК", "zapsibkombank" },
            { "ЛОКО", "locko" },
            { "ЮМАНИ", "umoney" },
        };

        public static string TryGetIconName(BankAccount bankAccount)
        {
            var bik = bankAccount.Bik.EmptyIfNull();

            string iconName;

            // In the registry only the elba entry carries an automation type, so only an account
            // of that type matches here; other types fall through to the BIK and name stages.
            if (bankAccount.AutomationType != null)
            {
                iconName = registry.Where(x => x.AccountAutomationType == bankAccount.AutomationType).Select(x => x.Image).FirstOrDefault();
                if (iconName != null)
                    return getFileName(iconName);
            }

            // Without the bik != "" guard, an empty BIK would match the first entry, since
            // Contains with an empty string is always true. Contains is a substring test, so an
            // entry listing two codes matches either of them.
            iconName = registry.Where(x => bik != "" && x.Biks.Contains(bik)).Select(x => x.Image).FirstOrDefault()
                   ?? registry.Where(x => bankAccount.BankName.ToUpperInvariant().Contains(x.BankName)).Select(x => x.Image).FirstOrDefault()
                   ?? "nobank";

            return getFileName(iconName);
        }

        private static string getFileName(string imageKey)
        {
            return "logo_" + imageKey;
        }

        /// <summary>
        /// Implementing Add and IEnumerable lets the registry use collection-initializer syntax,
        /// where each brace group becomes one Add call with two to four arguments.
        /// </summary>
        private class ImagesCollection : IEnumerable<BankImage>
        {
            private readonly List<BankImage> list = new List<BankImage>();

            /// <summary>
            /// Omitted BIKs default to an empty string, which the BIK stage never matches because
            /// the account's BIK must be non-empty.
            /// </summary>
            public void Add(string bankName, string image, string biks = "", MobileBankAccountAutomationType? accountAutomationType = null)
            {
                list.Add(new BankImage { BankName = bankName, Image = image, Biks = biks, AccountAutomationType = accountAutomationType });
            }

            public IEnumerator<BankImage> GetEnumerator()
            {
                return list.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        private struct BankImage
        {
            public string Image;
            public string BankName;
            public string Biks;
            public MobileBankAccountAutomationType? AccountAutomationType;
        }
    }
}
