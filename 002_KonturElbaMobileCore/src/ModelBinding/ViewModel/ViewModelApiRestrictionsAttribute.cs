/*
 * Class-only attribute that tags a view model type with a RestrictionType. The value is fixed when
 * the attribute is constructed and is read back through reflection.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.ModelBinding.ViewModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewModelApiRestrictionsAttribute : Attribute
    {
        public ViewModelApiRestrictionsAttribute(RestrictionType restrictionType)
        {
            RestrictionType = restrictionType;
        }

        public RestrictionType RestrictionType { get; }
    }
}
