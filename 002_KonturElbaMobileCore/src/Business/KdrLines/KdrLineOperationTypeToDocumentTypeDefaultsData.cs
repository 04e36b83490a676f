/*
 * Holds a string-to-string dictionary that starts empty; the field is readonly but its contents
 * can change.
 */
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineOperationTypeToDocumentTypeDefaultsData
    {
        public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
    }
}
