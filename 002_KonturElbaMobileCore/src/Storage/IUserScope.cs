/*
 * Save, delete and query for UserEntity types; reads also need a parameterless constructor, and id
 * lookups take one Guid or an array.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public interface IUserScope
    {
        void Save<T>(T data) where T : UserEntity;
        void Delete<T>(T data) where T : UserEntity;
        T GetByIdOrDefault<T>(Guid id) where T : UserEntity, new();
        ITableQuery<T> Select<T>() where T : UserEntity, new();
        T[] SelectByIdArray<T>(Guid[] guids) where T : UserEntity, new();
    }
}
