/*
 * Holds a form-of-money choice and its caption for a combobox. Both values are fixed at
 * construction, and equality and hashing use both, so separately created items with the same type
 * and caption compare equal.
 */
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class MobileFormOfMoneyForComboboxItem
    {
        public MobileFormOfMoneyForCombobox Type { get; }
        public string Caption { get; }

        public MobileFormOfMoneyForComboboxItem(MobileFormOfMoneyForCombobox type, string caption)
        {
            Type = type;
            Caption = caption;
        }

        private bool Equals(MobileFormOfMoneyForComboboxItem other)
        {
            return Type == other.Type && string.Equals(Caption, other.Caption);
        }

        public override bool Equals(object obj)
        {
            if(ReferenceEquals(null, obj)) return false;
            if(ReferenceEquals(this, obj)) return true;
            // The exact type check means an instance of a derived class never equals a base
            // instance.
            if(obj.GetType() != GetType()) return false;
            return Equals((MobileFormOfMoneyForComboboxItem)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiplication by 397 wrap on overflow, and a null caption
                // contributes 0.
                return ((int)Type*397) ^ (Caption != null ? Caption.GetHashCode() : 0);
            }
        }
    }
}
