/*
 * Pairs a group id with a name, and equality and hash code use only the Id. Two items with the
 * same Id but different names are equal, and two items with null Ids are equal too.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class ContractorGroupItem
    {
        public Guid? Id { get; private set; }
        public string Name { get; private set; }

        public ContractorGroupItem(Guid? id, string name)
        {
            Id = id;
            Name = name;
        }

        protected bool Equals(ContractorGroupItem other)
        {
            return Id.Equals(other.Id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // Because of the exact type check, an instance of a derived type is never equal to a
            // base instance with the same Id.
            if (obj.GetType() != GetType()) return false;
            return Equals((ContractorGroupItem) obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
