/*
 * Base for combobox items that wrap one value, giving them value equality. Two items are equal
 * when they have the same runtime type and equal Type, and == and != follow that.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Combobox
{
    public abstract class EnumItemForCombobox<T>
    {
        protected EnumItemForCombobox(T value)
        {
            Type = value;
        }

        public T Type { get; }

        private bool Equals(EnumItemForCombobox<T> other)
        {
            return Type.Equals(other.Type);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type check keeps items of two different subclasses apart even when
            // they wrap equal values.
            return obj.GetType() == GetType() && Equals((EnumItemForCombobox<T>)obj);
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode();
        }

        public static bool operator ==(EnumItemForCombobox<T> left, EnumItemForCombobox<T> right)
        {
            // The static object.Equals handles null on either side before calling the override, so
            // comparing with null never throws.
            return Equals(left, right);
        }

        public static bool operator !=(EnumItemForCombobox<T> left, EnumItemForCombobox<T> right)
        {
            return !Equals(left, right);
        }

    }
}
