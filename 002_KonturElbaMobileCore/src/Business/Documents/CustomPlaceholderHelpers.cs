/*
 * Converts custom placeholders between a name-to-value dictionary and an array of
 * MobileCustomPlaceholder. SetValues writes each item into the dictionary by Name, so a later
 * duplicate overwrites an earlier one. GetValues rebuilds the array in the dictionary's
 * enumeration order.
 */
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class CustomPlaceholderHelpers
    {
        public static void SetValues(Dictionary<string, string> values, MobileCustomPlaceholder[] modelCustomPlaceholdersValues)
        {
            foreach (var placeholder in modelCustomPlaceholdersValues)
            {
                values[placeholder.Name] = placeholder.Value;
            }
        }

        public static MobileCustomPlaceholder[] GetValues(Dictionary<string, string> values)
        {
            return values
                .AsEnumerable()
                .Select(x => new MobileCustomPlaceholder { Name = x.Key, Value = x.Value })
                .ToArray();
        }
    }
}
