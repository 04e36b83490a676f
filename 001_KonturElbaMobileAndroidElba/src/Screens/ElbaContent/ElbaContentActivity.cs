/*
 * Activity that shows four horizontal content lists (blog, courses, videos, texts) and
 * social-network buttons, all backed by ElbaContentViewModel. OnActivityCreate finds the views and
 * builds one ElbaContentAdapter per list. Bind then connects the buttons to the model's navigation
 * methods, each adapter's OnClick to GoToWeb, and each adapter's Items to the matching model
 * array. Bind dereferences the fields set in OnActivityCreate, so it depends on that method having
 * run first. When the model asks for it, OnStart scrolls the page down to the courses list once
 * per activity instance.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using SimpleContainer.Infection;
using Application = Android.App.Application;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ElbaContentActivity : BaseElbaActivity<ElbaContentViewModel>
    {
        /// <summary>
        /// Injected and passed to every adapter, so each list's holders can read cached images and
        /// post work to the UI thread.
        /// </summary>
        [Inject] private readonly IInternetImagesCache internetImagesCache;
        [Inject] private readonly IUiThread uiThread;

        private View youtubeButton;
        private View telegramButton;
        private View vkButton;
        private View facebookButton;
        private NestedScrollView mainScrollView;
        private ElbaContentAdapter blogAdapter;
        private ElbaContentAdapter coursesAdapter;
        private RecyclerView сoursesRecyclerView;
        private ElbaContentAdapter videosAdapter;
        private ElbaContentAdapter textsAdapter;
        /// <summary>
        /// Set after the first scroll to courses, so returning to the activity does not scroll
        /// again.
        /// </summary>
        private bool scrolled;

        public override void Bind(ModelBinder binder)
        {
            binder.BindAction(youtubeButton.OnClick(), () => Model.GoToYoutube());
            binder.BindAction(telegramButton.OnClick(), () => Model.GoToTelegram());
            binder.BindAction(vkButton.OnClick(), () => Model.GoToVK());
            binder.BindAction(facebookButton.OnClick(), () => Model.GoToFacebook());

            // Every list opens a tapped item the same way, through Model.GoToWeb.
            binder.BindAction<IContentItem>(action => blogAdapter.OnClick = action, item => Model.GoToWeb(item));
            binder.BindAction<IContentItem>(action => coursesAdapter.OnClick = action, item => Model.GoToWeb(item));
            binder.BindAction<IContentItem>(action => videosAdapter.OnClick = action, item => Model.GoToWeb(item));
            binder.BindAction<IContentItem>(action => textsAdapter.OnClick = action, item => Model.GoToWeb(item));

            // Assigning Items calls NotifyDataSetChanged in the adapter, so each model update
            // redraws the whole list.
            binder.Bind(() => blogAdapter.Items, () => Model.Blog);
            binder.Bind(() => coursesAdapter.Items, () => Model.Courses);
            binder.Bind(() => videosAdapter.Items, () => Model.Videos);
            binder.Bind(() => textsAdapter.Items, () => Model.Texts);
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.act_elba_content;
        }

        protected override void OnActivityCreate()
        {
            mainScrollView = FindViewById<NestedScrollView>(Resource.Id.act_elba_content_inner_root);

            blogAdapter = new ElbaContentAdapter(LayoutInflater, internetImagesCache, uiThread);
            InitRecyclerView(Resource.Id.act_elba_content_blog, blogAdapter);
            coursesAdapter = new ElbaContentAdapter(LayoutInflater, internetImagesCache, uiThread);
            сoursesRecyclerView = InitRecyclerView(Resource.Id.act_elba_content_courses, coursesAdapter);
            videosAdapter = new ElbaContentAdapter(LayoutInflater, internetImagesCache, uiThread);
            InitRecyclerView(Resource.Id.act_elba_content_videos, videosAdapter);
            textsAdapter = new ElbaContentAdapter(LayoutInflater, internetImagesCache, uiThread);
            InitRecyclerView(Resource.Id.act_elba_content_texts, textsAdapter);

            youtubeButton = FindViewById(Resource.Id.act_elba_content_youtube);
            telegramButton = FindViewById(Resource.Id.act_elba_content_telegram);
            vkButton = FindViewById(Resource.Id.act_elba_content_vk);
            facebookButton = FindViewById(Resource.Id.act_elba_content_facebook);
        }

        private RecyclerView InitRecyclerView(int id, RecyclerView.Adapter adapter)
        {
            // Stable ids are set before SetAdapter because Android rejects this change once the
            // adapter has observers. The ids come from item hash codes in the base adapter.
            adapter.HasStableIds = true;
            
            var recyclerView = FindViewById<RecyclerView>(id);
            var layoutManager = new HorizontalDynamicalHeightPagingLayoutManager(this, recyclerView, false);
            recyclerView.SetLayoutManager(layoutManager);
            recyclerView.SetAdapter(adapter);
            // Nested scrolling is switched off so vertical drags go to the outer NestedScrollView
            // instead of the horizontal list.
            ViewCompat.SetNestedScrollingEnabled(recyclerView, false);

            return recyclerView;
        }

        protected override async void OnStart()
        {
            base.OnStart();

            if (Model.ScrollToCourses && !scrolled)
            {
                // The 200 ms pause lets layout run before the courses list's position is read.
                await System.Threading.Tasks.Task.Delay(200);
                // Animates the scroll view's scrollY from its current value to the courses list's
                // Y over 800 ms.
                var animator = ObjectAnimator.OfInt(mainScrollView, "scrollY", (int)сoursesRecyclerView.GetY());
                animator.SetDuration(800);
                animator.Start();
                scrolled = true;
            }
        }
    }
}
