/*
 * An integer width and height pair that is fixed at construction, since both setters are private.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode
{
    public class RectSize
    {
        public RectSize(int width, int height)
        {
            Width = width;
            Height = height;
        }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }
}
