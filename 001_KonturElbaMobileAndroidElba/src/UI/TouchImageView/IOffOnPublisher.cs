/*
 * Four signals: on, off, and a slide to the left or the right.
 */
namespace Kontur.Elba.Mobile.AndroidElba.UI.TouchImageView
{
    public interface IOffOnPublisher
    {
        void On();
        void OnLeftSlide();
        void OnRightSlide();
        void Off();
    }
}
