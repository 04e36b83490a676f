/*
 * Save, delete and query for OrganizationEntity types; reads also need a parameterless
 * constructor, and id lookups take one Guid or an array.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public interface IOrganizationScope
    {
        void Save<T>(T data) where T : OrganizationEntity;
        void Delete<T>(T data) where T : OrganizationEntity;
        T GetByIdOrDefault<T>(Guid id) where T : OrganizationEntity, new();
        ITableQuery<T> Select<T>() where T : OrganizationEntity, new();
        T[] SelectByIdArray<T>(Guid[] guids) where T : OrganizationEntity, new();
    }
}
