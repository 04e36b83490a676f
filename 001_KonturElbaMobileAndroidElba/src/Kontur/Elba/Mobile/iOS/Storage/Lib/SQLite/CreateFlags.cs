/*
 * Bit flags. AllImplicit combines ImplicitPK and ImplicitIndex into 0x003, and AutoIncPK is bit
 * 0x004.
 */
using System;

namespace Kontur.Elba.Mobile.iOS.Storage.Lib.SQLite
{
    [Flags]
    public enum CreateFlags
    {
        None = 0x000,
        ImplicitPK = 0x001,
        ImplicitIndex = 0x002,
        AllImplicit = ImplicitPK | ImplicitIndex,
        AutoIncPK = 0x004
    }
}
