/*
 * Runs the given action within a single transaction.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public interface ITransaction
    {
        void RunInTransaction(Action action);
    }
}
