/*
 * Exception type that marks a busy SQLite database.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class SQLiteExceptionBusy : Exception
    {
    }
}
