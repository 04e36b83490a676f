/*
 * Holds a piece of text together with a flag saying whether it should react to taps, and gives it
 * value equality over both fields.
 */
using System;
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public class ClickableString : IEquatable<ClickableString>
    {
        public string Text { get; set; }

        public bool Clickable { get; set; }

        public ClickableString(string text, bool clickable)
        {
            Text = text;
            Clickable = clickable;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ClickableString);
        }

        public bool Equals(ClickableString other)
        {
            return other != null &&
                   Text == other.Text &&
                   Clickable == other.Clickable;
        }

        /// <summary>
        /// Combines the hash of Text, which may be null, with the hash of Clickable. Both are
        /// settable and both feed the hash, so an instance must not change while it is a key in a
        /// hash set or dictionary.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1955208631;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Text);
            hashCode = hashCode * -1521134295 + Clickable.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(ClickableString left, ClickableString right)
        {
            // EqualityComparer.Default handles nulls, so two null operands compare equal and a
            // single null operand compares unequal.
            return EqualityComparer<ClickableString>.Default.Equals(left, right);
        }

        public static bool operator !=(ClickableString left, ClickableString right)
        {
            return !(left == right);
        }
    }
}
