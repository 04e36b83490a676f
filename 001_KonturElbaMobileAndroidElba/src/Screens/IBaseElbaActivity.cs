/*
 * Contract an activity exposes to shared code: toolbar and back-arrow control, its window and
 * context, the top header view, the current view model and the floating action button.
 */
using Android.Content;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    public interface IBaseElbaActivity
    {
        void ShowBackArrow(bool show);
        ActionBar GetToolbar();
        Window GetWindow();
        Context GetContext();
        View GetTopScreenHeaderView();
        ElbaViewModel GetModel();
        FloatingActionButton FloatActionButton { get; }
	}
}
