/*
 * Save, delete and query for AbonentEntity types; reads also need a parameterless constructor, and
 * id lookups take a single Guid or an array.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public interface IAbonentScope
    {
        void Save<T>(T data) where T : AbonentEntity;
        void Delete<T>(T data) where T : AbonentEntity;
        T GetByIdOrDefault<T>(Guid id) where T : AbonentEntity, new();
        ITableQuery<T> Select<T>() where T : AbonentEntity, new();
        T[] SelectByIdArray<T>(Guid[] guids) where T : AbonentEntity, new();
    }
}
