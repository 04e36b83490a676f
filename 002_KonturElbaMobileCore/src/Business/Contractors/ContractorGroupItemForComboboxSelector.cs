/*
 * A group id and name for the combobox selector, which can be built directly or copied from a
 * ContractorGroupItem. Equality and hash code use only the Id, so the name is ignored and null Ids
 * match. Because of the exact type check, it never equals a ContractorGroupItem or a filter item
 * that has the same Id.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class ContractorGroupItemForComboboxSelector
    {
        public string Name { get; private set; }
        public Guid? Id { get; private set; }

        public ContractorGroupItemForComboboxSelector(Guid? id, string name)
        {
            Id = id;
            Name = name;
        }

        public ContractorGroupItemForComboboxSelector(ContractorGroupItem contractorGroupItem)
        {
            Id = contractorGroupItem.Id;
            Name = contractorGroupItem.Name;
        }

        protected bool Equals(ContractorGroupItemForComboboxSelector other)
        {
            return Id.Equals(other.Id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // Returns early for the same instance before the type and Id checks.
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ContractorGroupItemForComboboxSelector) obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
