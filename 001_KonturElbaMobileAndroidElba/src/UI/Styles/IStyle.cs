/*
 * Applies a style chosen by a marker attribute type; contravariance lets a style for a base
 * attribute serve derived attributes.
 */
using System;
using SimpleContainer.Annotations;

namespace Kontur.Elba.Mobile.AndroidElba.UI.Styles
{
    public interface IStyle<[UsedImplicitly]in TMarker> where TMarker : Attribute
    {
        void Apply(StyleContext context, TMarker attribute);
    }
}
