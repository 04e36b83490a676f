/*
 * Attribute carrying one integer index, set only through its constructor.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums
{
    public class UiSerialNumberAttribute : Attribute
    {
        public int Index { get; }

        public UiSerialNumberAttribute(int index)
        {
            Index = index;
        }
    }
}
