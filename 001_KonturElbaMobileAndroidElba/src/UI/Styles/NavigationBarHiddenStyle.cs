/*
 * Hides the activity's toolbar for pages marked with NavigationBarHiddenAttribute.
 */
namespace Kontur.Elba.Mobile.AndroidElba.UI.Styles
{
    public class NavigationBarHiddenStyle : IStyle<NavigationBarHiddenAttribute>
    {
        public void Apply(StyleContext context, NavigationBarHiddenAttribute attribute)
        {
            context.Native.GetToolbar().Hide();
        }
    }
}
