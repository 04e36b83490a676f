/*
 * Hint record for an operation type key, holding template, hint and validation message strings and
 * a flag saying whether the template is filled.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileOperationTypeHint
    {
        public string OperationTypeKey { get; set; }
        public string Template { get; set; }
        public string Hint { get; set; }
        public Boolean IsFilledTemplate { get; set; }
        public string ValidationMessage { get; set; }
    }
}
