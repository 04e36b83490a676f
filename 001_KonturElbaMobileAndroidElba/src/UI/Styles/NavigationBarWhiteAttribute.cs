/*
 * Data-free marker attribute that NavigationBarWhiteStyle is keyed on.
 */
using System;

namespace Kontur.Elba.Mobile.AndroidElba.UI.Styles
{
    public class NavigationBarWhiteAttribute : Attribute
    {
    }
}
