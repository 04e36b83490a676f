/*
 * A group id and name for the combobox filter, which can be built directly or copied from a
 * ContractorGroupItem. Equality and hash code use only the Id, so the name is ignored and null Ids
 * match. Because of the exact type check, it never equals a ContractorGroupItem or a selector item
 * that has the same Id.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class ContractorGroupItemForComboboxFilter
    {
        public string Name { get; private set; }
        public Guid? Id { get; private set; }

        public ContractorGroupItemForComboboxFilter(Guid? id, string name)
        {
            Id = id;
            Name = name;
        }

        public ContractorGroupItemForComboboxFilter(ContractorGroupItem contractorGroupItem)
        {
            Id = contractorGroupItem.Id;
            Name = contractorGroupItem.Name;
        }

        protected bool Equals(ContractorGroupItemForComboboxFilter other)
        {
            return Id.Equals(other.Id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // Returns early for the same instance before the type and Id checks.
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ContractorGroupItemForComboboxFilter) obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
