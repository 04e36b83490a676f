/*
 * Screen shown for a task that cannot be completed in the mobile app, offering a thumb-up and a
 * button that leads to the web version. OnActivityCreate looks up the views, and Bind then
 * connects them to the view model. Bind reads those fields, so the views must be found before
 * binding. The thumb state goes through the ThumbUpSetted property, whose setter also swaps the
 * icon.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Tasks
{
	/// <summary>
	/// Declaring orientation and screen-size changes keeps the activity alive on rotation instead
	/// of recreating it.
	/// </summary>
	[Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	[NavigationBarWhite]
	public class TaskCantBeDoneInMobileActivity : BaseElbaActivity<TaskCantBeDoneInMobileViewModel>
	{
		private SpecialTextView titleSpecialTextView;
		private View thumbUpPseudoButtonLinearLayout;
		private Button goToWebButton;
		private ImageView thumbUpImageView;

		protected override bool ShowTopToolbarDivider => false;

		protected override int GetLayoutId() => Resource.Layout.activity_task_cant_be_done_in_mobile;

		protected override void OnActivityCreate()
		{
			titleSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.titleSpecialTextView);
			thumbUpPseudoButtonLinearLayout = FindViewById(Resource.Id.thumbUpPseudoButtonLinearLayout);
			goToWebButton = FindViewById<Button>(Resource.Id.goToWebButton);

			thumbUpImageView = FindViewById<ImageView>(Resource.Id.thumbUpImageView);

			titleSpecialTextView.FontBold = true;
		}

		public override void Bind(ModelBinder binder)
		{
			binder.Bind(() => titleSpecialTextView.Text,                       () => Model.Text);
			// Binds to the property rather than to the image, so each model change goes through
			// the setter and updates the icon.
			binder.Bind(() => ThumbUpSetted,                                   () => Model.ThumbUpSetted);
			binder.Bind(() => goToWebButton.Text,                              () => Model.GoToWebButtonText);
			// Taps anywhere on the layout act as the thumb-up button.
			binder.BindAction(thumbUpPseudoButtonLinearLayout.OnClick(), () => Model.ThumbUpClick());
			binder.BindAction(goToWebButton.OnClick(),                   () => Model.GoToWeb());
		}

		/// <summary>
		/// Backing store for ThumbUpSetted; setting it directly would not change the icon.
		/// </summary>
		private bool thumbUpSetted { get; set; }

		public bool ThumbUpSetted
		{
			get
			{
				return thumbUpSetted;
			}

			set
			{
				// Each assignment swaps the icon between filled and empty, even when the value has
				// not changed.
				thumbUpImageView.SetImageResource(value ? Resource.Drawable.ic_thumb_up_flat : Resource.Drawable.ic_thumb_up_flat_empty);
				thumbUpSetted = value;
			}
		}
	}
}
