/*
 * Bit flags combined with |; for example ReadWrite | Create is 6.
 * ProtectionCompleteUntilFirstUserAuthentication (0x00300000) equals the two protection values
 * before it ORed together.
 */
using System;

namespace Kontur.Elba.Mobile.iOS.Storage.Lib.SQLite
{
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4,
        NoMutex = 0x8000,
        FullMutex = 0x10000,
        SharedCache = 0x00020000,
        PrivateCache = 0x00040000,
        ProtectionComplete = 0x00100000,
        ProtectionCompleteUnlessOpen = 0x00200000,
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        ProtectionNone = 0x00400000
    }
}
