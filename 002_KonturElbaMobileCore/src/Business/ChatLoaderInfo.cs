/*
 * Immutable status for the chat's loader area, built either as a text line with an optional
 * spinner or as a technician-typing notice with a name; instances are compared by value.
 */
namespace Kontur.Elba.Mobile.Core.Business
{
    public class ChatLoaderInfo
    {
        public ChatLoaderInfo(string text, bool withLoader)
        {
            Text = text;
            WithLoader = withLoader;
        }

        public ChatLoaderInfo(bool tecnicianTyping, string technicianName)
        {
            TechnicianTyping = tecnicianTyping;
            TechnicianName = technicianName;
        }

        public string Text { get; }

        public bool WithLoader { get; }

        public bool TechnicianTyping { get; }

        public string TechnicianName { get; }

        #region Equality

        protected bool Equals(ChatLoaderInfo other)
        {
            // TechnicianName is not compared, so two typing notices that differ only in the name
            // count as equal.
            return string.Equals(Text, other.Text) && WithLoader == other.WithLoader && TechnicianTyping == other.TechnicianTyping;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((ChatLoaderInfo)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (((Text != null ? Text.GetHashCode() : 0) * 397) ^ WithLoader.GetHashCode()) * 397 ^ TechnicianTyping.GetHashCode();
            }
        }

        #endregion
    }
}
