/*
 * Shows a payments list screen whose floating action button opens a sheet with two create actions,
 * plus a block listing a synchronisation time per bank or cash source.
 * PaymentsFilteredListActivity builds on its base list activity: it hides the filter and search
 * controls, inflates the sheet into SheetsLayout and, in OnBind, wires the list adapter, item
 * clicks and both create actions to the view model. FABAndSheetAnimator owns the button and the
 * sheet; one animationInProgress flag stops show and hide runs from overlapping, and IsMenuOpened
 * lets a hide be ignored when nothing is open. KdrLinesListActivitySyncBlock adds its own view to
 * a given root and, on each SyncData assignment, either rebuilds one row per entry or updates the
 * existing rows in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Helpers;
using SimpleContainer.Infection;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.CashIntegrations;
using View = Android.Views.View;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines
{
    /// <summary>
    /// AdjustPan keeps the window from resizing under the soft keyboard, and declaring
    /// KeyboardHidden and ScreenSize changes means a rotation does not recreate the activity, so
    /// the sheet and animator state survive it.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan,
                ConfigurationChanges =Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class PaymentsFilteredListActivity : BaseListActivity<PaymentsFilteredListViewModel, KdrLineListViewData>
    {
        [Inject]
        private ILog log;
        /// <summary>
        /// Created in OnBind over Model.ListSource; OnPullToRefresh and the scroll callback rely on
        /// it being set by then.
        /// </summary>
        private KdrLinesListAdapter adapter;

        private View incomingMoneyClickableBlock;
        private View outcomingMoneyClickableBlock;
        
        /// <summary>
        /// Built in OnActivityCreate once the sheet is inflated; the create actions and OnResume
        /// reach it with ?. so a missing instance is skipped rather than thrown on.
        /// </summary>
        private FABAndSheetAnimator fabAndSheetAnimator;
        protected override void OnActivityCreate()
        {
            base.OnActivityCreate();
            // This screen has no filter selection, so both the selection row and its separator in
            // the base class's filter block are removed from layout.
            filtersBlock.FindViewById(Resource.Id.filtersBlockSelection).Visibility = ViewStates.Gone;
            filtersBlock.FindViewById(Resource.Id.filtersBlockSeparator).Visibility = ViewStates.Gone;

            // Inflated with attachToRoot false so SheetsLayout supplies the layout parameters,
            // then added explicitly; the two create buttons below are looked up inside this sheet
            // view.
            var d = LayoutInflater.Inflate(Resource.Layout.fragment_kdrlines_list_fab_sheet_menu, SheetsLayout, false);
            SheetsLayout.AddView(d);

            incomingMoneyClickableBlock = d.FindViewById(Resource.Id.newMoneyListScreenBlock_IncomingButton);
            outcomingMoneyClickableBlock = d.FindViewById(Resource.Id.newMoneyListScreenBlock_OutcomingButton);
            fabAndSheetAnimator = new FABAndSheetAnimator(FloatActionButton, d, HideFabBackground, ShowFabBackground);
        }

        /// <summary>
        /// Left empty so the base class never swaps adapters between filtered and normal mode; this
        /// screen keeps the one adapter set in OnBind.
        /// </summary>
        protected override void setAdapterForFilterOrNormal(bool forFilter)
        {
            return;
        }

        /// <summary>
        /// Always false, whether or not the list has items, so the base class's own
        /// button-visibility logic never turns it on here.
        /// </summary>
        protected override bool ShowFabButton(bool haveItems)
        {
            return false;
        }

        protected override async Task OnPullToRefresh()
        {
            // The adapter's cache is refreshed before the model reloads, and OnCacheRefresh below
            // is called after, so the adapter sees both ends of the reload.
            adapter.RefreshCache();
            try
            {
                await Model.OnPullToRefresh();
            }
            finally
            {
                // Inside finally, so the adapter is notified and both refresh spinners stop even
                // when the model's refresh throws; the exception still propagates after this is
                // queued.
                RunOnUiThread(() =>
                {
                    adapter.OnCacheRefresh();
                    adapter.NotifyDataSetChanged();
                    swipeRefreshLayout.Refreshing = false;
                    noMoneyBlockSwipeRefreshLayout.Refreshing = false;
                });
            }

        }

        protected override void OnBind(ModelBinder binder)
        {
            adapter = new KdrLinesListAdapter(this, Model.ListSource, log);
            recyclerView.AddItemDecoration(new ListDividerItemDecoration(this.GetDrawableCrossplatform(Resource.Drawable.list_divider),16));
            recyclerView.SetAdapter(adapter);
            // Each time the adapter resets its data, InitBlockVisibleState is run so the blocks
            // that depend on whether the list is empty are recomputed.
            adapter.OnAfterReset = InitBlockVisibleState;
            binder.BindAction<KdrLineListViewData>(action => adapter.OnClick = action, Model.GoToDetail);
            // The callback passed to the model closes the sheet with animated false, so the next
            // screen opens over an already collapsed menu.
            binder.BindAction(incomingMoneyClickableBlock.OnClick(), () => Model.CreateIncomingMoney(() => fabAndSheetAnimator?.HideMenu(false)));
            binder.BindAction(outcomingMoneyClickableBlock.OnClick(), () => Model.CreateOutcomingMoney(() => fabAndSheetAnimator?.HideMenu(false)));

            // Drives the floating date card from the index of the first visible row: at row 0 the
            // card fades out, otherwise it fades in and shows that row's date.
            endlessRecyclerOnScrollListener.FirstCellChangedCallback+= (itemNumber) =>
            {
                if (itemNumber == 0)
                {
                    // Fading only on a change of state avoids restarting the fade on every scroll
                    // step; for example repeated callbacks with 0 fade the card out once.
                    if (floatingDateCard.Visibility != ViewStates.Gone)
                    {
                        floatingDateCard.FadeOutFast();
                    }

                }
                else
                {
                    if (floatingDateCard.Visibility != ViewStates.Visible)
                    {
                        floatingDateCard.FadeInFast();
                    }

                    // GetByNumber may return null, for instance for a row not yet loaded; the card
                    // then keeps its previous date text.
                    var item = Model.ListSource.GetByNumber(itemNumber);
                    if (item != null)
                        floatingDateTextView.Text = item.Date;
                }
            };
        }

        public override void ClickOnFABBackground()
        {
            // Uses the defaults, animated true and generateClickTo true, so a tap on the dimmed
            // background runs the full conceal animation.
            fabAndSheetAnimator.HideMenu();
        }

        protected override void ClickOnFAB()
        {
            fabAndSheetAnimator.ShowMenu();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Called with animated false so a sheet left open when the activity went to the
            // background is snapped shut with no animation on return.
            fabAndSheetAnimator?.HideMenu(false);
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The base class creates the search and filter items first; they are then hidden, and
            // returning true keeps the remaining menu shown.
            base.OnCreateOptionsMenu(menu);
            searchMenuItem.SetVisible(false);
            filterMenuItem.SetVisible(false);
            return true;
        }

    }

    /// <summary>
    /// Animates the floating action button into a circular reveal of the sheet menu and back.
    /// Opening: scale the button to 1.1 over 80 ms, then reveal the sheet from the button's radius
    /// to the sheet's largest side over 200 ms, then hide the button. Closing runs the same steps
    /// in reverse.
    /// </summary>
    public class FABAndSheetAnimator
    {
        private const float fabAnimationSize = 1.1f;
        private const int fabAnimationPhase1 = 80;
        private const int fabAnimationPhase2 = 200;

        private readonly Android.Support.Design.Widget.FloatingActionButton floatActionButton;
        private readonly View sheetMenuView;

        private readonly Action<bool> hideFabBackground;
        private readonly Action showFabBackground;

        private readonly SimpleAnimatiorListener showFabAnimatiorListener;
        private readonly SimpleAnimatiorListener hideFabAnimatiorListener;

        /// <summary>
        /// Filled lazily by GetCenterOfAnimation and reused for every later reveal and conceal.
        /// </summary>
        private Coordinates centerOfAnimation;
        /// <summary>
        /// Set at the start of every show or hide and cleared only when its last step ends; while
        /// set, ShowMenu and HideMenu return at once. volatile because it is also cleared from
        /// animator callbacks.
        /// </summary>
        private volatile bool animationInProgress;
        public bool IsMenuOpened { get; private set; }

        private readonly Android.Views.Animations.AccelerateDecelerateInterpolator accelerateDecelerateInterpolator;

        public FABAndSheetAnimator(Android.Support.Design.Widget.FloatingActionButton floatActionButton, View sheetMenuView, Action<bool> hideFabBackground, Action showFabBackground)
        {
            this.floatActionButton = floatActionButton;
            this.sheetMenuView = sheetMenuView;

            this.hideFabBackground = hideFabBackground;
            this.showFabBackground = showFabBackground;

            // Note the pairing: the listener passed by ShowMenu runs onFabHideAnimationEnd, which
            // starts the reveal, and the listener passed by HideMenu runs onFabShowAnimationEnd,
            // which only clears the flag.
            showFabAnimatiorListener = new SimpleAnimatiorListener(onFabHideAnimationEnd);
            hideFabAnimatiorListener = new SimpleAnimatiorListener(onFabShowAnimationEnd);

            // Invisible rather than Gone, so the sheet keeps its measured width and height, which
            // the reveal radius is taken from.
            sheetMenuView.Visibility = ViewStates.Invisible;

            accelerateDecelerateInterpolator = new Android.Views.Animations.AccelerateDecelerateInterpolator();
        }

        public void ShowMenu()
        {
            if (animationInProgress)
            {
                return;
            }
            animationInProgress = true;

            showFabBackground();
            // Set before the animation finishes; a HideMenu arriving during the opening is still
            // refused by animationInProgress.
            IsMenuOpened = true;

            // Only the first phase starts here; the reveal follows from showFabAnimatiorListener
            // once the 80 ms scale-up ends.
            floatActionButton.Animate().ScaleX(fabAnimationSize).ScaleY(fabAnimationSize).SetDuration(fabAnimationPhase1).SetListener(showFabAnimatiorListener);
        }

        /// <summary>
        /// Does nothing when the menu is closed or an animation is running. With animated false it
        /// snaps everything back at once, as OnResume and the create actions do; so it does with
        /// generateClickTo false, a close that answers no click (a tap on the dimmed background,
        /// back), which is animated as that click is.
        /// </summary>
        public void HideMenu(bool animated = true, bool generateClickTo = true)
        {
            if (animationInProgress || !IsMenuOpened)
            {
                return;
            }
            animationInProgress = true;
            // Both flags must be true to animate; for example HideMenu(true, false) takes the
            // instant branch below.
            animated = animated && generateClickTo;

            IsMenuOpened = false;
            hideFabBackground(animated);

            // The button is hidden at the end of an opening, so it is shown again before the sheet
            // shrinks back over it.
            floatActionButton.Visibility = ViewStates.Visible;

            if (animated)
            {
                // The reverse of the opening reveal: the radius starts at the sheet's larger side
                // and ends at the button's half-diagonal, then the sheet is hidden and the button
                // scales back to 1.
                var animator = CreateCircularRevealAnimator(Math.Max(sheetMenuView.Height, sheetMenuView.Width), CalcRadius(floatActionButton));
                animator.SetInterpolator(accelerateDecelerateInterpolator);
                animator.SetDuration(fabAnimationPhase2);
                animator.AnimationEnd += (sender, args) =>
                {
                    sheetMenuView.Visibility = ViewStates.Invisible;
                    floatActionButton.Animate().ScaleX(1).ScaleY(1).SetDuration(fabAnimationPhase1).SetListener(hideFabAnimatiorListener);
                };
                animator.Start();
            }
            else
            {
                // Translation and scale are reset directly so the button ends in its resting state
                // even if it was moved or scaled; the flag is cleared here because no listener
                // will run.
                floatActionButton.TranslationX = 0;
                floatActionButton.TranslationY = 0;
                floatActionButton.ScaleY = 1;
                floatActionButton.ScaleX = 1;
                sheetMenuView.Visibility = ViewStates.Invisible;
                animationInProgress = false;
            }
        }

        /// <summary>
        /// Second phase of opening, run after the button has scaled up; the sheet is made visible
        /// just before the reveal so the circle grows over visible content.
        /// </summary>
        private void onFabHideAnimationEnd()
        {
            sheetMenuView.Visibility = ViewStates.Visible;

            var animator = CreateCircularRevealAnimator(CalcRadius(floatActionButton), Math.Max(sheetMenuView.Height, sheetMenuView.Width));
            animator.SetInterpolator(accelerateDecelerateInterpolator);
            animator.SetDuration(fabAnimationPhase2);
            animator.AnimationEnd += (sender, args) =>
            {
                floatActionButton.Visibility = ViewStates.Invisible;
                // Only now may another show or hide start.
                animationInProgress = false;
            };
            animator.Start();
        }

        private Android.Animation.Animator CreateCircularRevealAnimator(float startRadius, float finalRadius)
        {
            // Circular reveal needs API level 21; below it an ObjectAnimator on the sheet's bottom
            // property is returned instead, so callers can still attach AnimationEnd and set
            // duration the same way.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                return Android.Views.ViewAnimationUtils.CreateCircularReveal(sheetMenuView,
                    (int)GetCenterOfAnimation().X, (int)GetCenterOfAnimation().Y, startRadius, finalRadius);
            }

            return Android.Animation.ObjectAnimator.OfFloat(sheetMenuView, "bottom", 0f, 1f);
        }

        private static float CalcRadius(View view)
        {
            // Half the diagonal of the view, so the circle fully covers it; for a 56 by 56 button,
            // sqrt(3136 + 3136) is about 79.2 and the radius about 39.6.
            return (float)Math.Sqrt(Math.Pow(view.Width, 2) + Math.Pow(view.Height, 2)) / 2;
        }

        private void onFabShowAnimationEnd()
        {
            animationInProgress = false;
        }

        private Coordinates GetCenterOfAnimation()
        {
            // Centre of the button in the sheet's coordinates, computed once; for example a button
            // at X 900 with width 56 over a sheet at X 0 gives 900 + 28 = 928. Width / 2 is
            // integer division, so a width of 57 also adds 28.
            return centerOfAnimation ?? (centerOfAnimation = new Coordinates
            {
                X = floatActionButton.GetX() - sheetMenuView.GetX() + floatActionButton.Width / 2,
                Y = floatActionButton.GetY() - sheetMenuView.GetY() + floatActionButton.Height / 2,
            });
        }

        private class Coordinates
        {
            public float X;
            public float Y;
        }
    }

    /// <summary>
    /// Shows one row per synchronised source with its icon and last synchronisation time, under a
    /// title that depends on whether banks, cash registers or both are present.
    /// </summary>
    public class KdrLinesListActivitySyncBlock
    {
        private readonly Activity activity;
        public readonly View SyncDataBlock;
        private readonly LinearLayout syncBlockContainer;
        private readonly Android.Graphics.Drawables.Drawable unknownBank;
        private readonly TextView syncBlockTitleTextView;
        /// <summary>
        /// Starts empty so the first assignment of an empty array changes nothing, and the first
        /// non-empty one rebuilds the rows.
        /// </summary>
        private MobileSyncData[] syncDataOld = new MobileSyncData[0];
        /// <summary>
        /// Shared with every row holder, which reads the same dictionary instances to choose an
        /// icon.
        /// </summary>
        private readonly Dictionary<MobileBankAccountAutomationType, Android.Graphics.Drawables.Drawable> bankIcons = new Dictionary<MobileBankAccountAutomationType, Android.Graphics.Drawables.Drawable>();
        private readonly Dictionary<MobileCashIntegrationProviderType, Android.Graphics.Drawables.Drawable> cashIcons = new Dictionary<MobileCashIntegrationProviderType, Android.Graphics.Drawables.Drawable>();
        private SyncDataItemViewHolder[] syncDataItemViewHolders = new SyncDataItemViewHolder[0];

        public KdrLinesListActivitySyncBlock(Activity activity, ViewGroup root)
        {
            this.activity = activity;
            // Inflated without attaching, given full width and wrapped height, then added to root
            // explicitly.
            SyncDataBlock = activity.LayoutInflater.Inflate(Resource.Layout.fragment_kdrlines_list_sync_data_block, root, false);

            var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            SyncDataBlock.LayoutParameters = layoutParams;

            root.AddView(SyncDataBlock);

            syncBlockContainer = SyncDataBlock.FindViewById<LinearLayout>(Resource.Id.syncBlockContainer);
            syncBlockTitleTextView = SyncDataBlock.FindViewById<TextView>(Resource.Id.syncBlockTitleTextView);

            cashIcons.Add(MobileCashIntegrationProviderType.Atol, activity.GetDrawableCrossplatform(Resource.Drawable.ic_atol_logo_icon));
            cashIcons.Add(MobileCashIntegrationProviderType.Ev580Fr, activity.GetDrawableCrossplatform(Resource.Drawable.ic_ev580fr_icon));
            cashIcons.Add(MobileCashIntegrationProviderType.ShtrihM, activity.GetDrawableCrossplatform(Resource.Drawable.ic_shtrih_icon));
            cashIcons.Add(MobileCashIntegrationProviderType.ShtrihM5G, activity.GetDrawableCrossplatform(Resource.Drawable.ic_shtrih5g_icon));

            bankIcons.Add(MobileBankAccountAutomationType.AlfaBank, activity.GetDrawableCrossplatform(Resource.Drawable.alfa_logo_white));
            bankIcons.Add(MobileBankAccountAutomationType.SberBank, activity.GetDrawableCrossplatform(Resource.Drawable.sber_logo_white));
            bankIcons.Add(MobileBankAccountAutomationType.Tinkoff, activity.GetDrawableCrossplatform(Resource.Drawable.tink2));
            bankIcons.Add(MobileBankAccountAutomationType.OtkritieBank, activity.GetDrawableCrossplatform(Resource.Drawable.otkritie_logo_white));
            bankIcons.Add(MobileBankAccountAutomationType.SvyaznoyBank, activity.GetDrawableCrossplatform(Resource.Drawable.sviaz_white));
            bankIcons.Add(MobileBankAccountAutomationType.Osmp, activity.GetDrawableCrossplatform(Resource.Drawable.osmp_logo));
            bankIcons.Add(MobileBankAccountAutomationType.OpenBank, activity.GetDrawableCrossplatform(Resource.Drawable.bank_opencod));
            bankIcons.Add(MobileBankAccountAutomationType.UniCreditBank, activity.GetDrawableCrossplatform(Resource.Drawable.io));
            // Fallback icon for any entry whose bank type is missing from bankIcons and whose cash
            // type is missing from cashIcons.
            unknownBank = activity.GetDrawableCrossplatform(Resource.Drawable.kontur_circle);
        }

        public MobileSyncData[] SyncData
        {
            get => syncDataOld;
            set
            {
                // Compares element by element with Equals, so assigning an equal array does no
                // view work; value must not be null, as SequenceEqual throws on a null argument.
                if (syncDataOld.SequenceEqual(value))
                {
                    return;
                }

                
                // A change in count rebuilds all rows; with the same count each existing holder is
                // updated by index, so for 3 entries replaced by 3 different entries no view is
                // inflated.
                if (syncDataOld.Length != value.Length)
                {
                   

                    syncBlockContainer.RemoveAllViews();
                    var handlers = new List<SyncDataItemViewHolder>();
                    foreach (var syncData in value)
                    {
                        var view = activity.LayoutInflater.Inflate(Resource.Layout.fragment_kdrlines_list_sync_data_block_item, syncBlockContainer, false);
                        syncBlockContainer.AddView(view);
                        handlers.Add(new SyncDataItemViewHolder(view, syncData, bankIcons, cashIcons, unknownBank));
                    }

                    syncDataItemViewHolders = handlers.ToArray();
                }
                else
                {
                    var i = 0;
                    foreach (var syncData in value)
                    {
                        syncDataItemViewHolders[i].Update(syncData);
                        i++;
                    }
                }

                // An entry counts as a bank when its bank type is set and as a cash register when
                // its cash provider type is set; one entry can count as both.
                var anyBanks = value.Any(x => x.BankAutomationType != null);
                var anyCashes = value.Any(x => x.CashProviderType != null);
                // The three checks are exclusive; when neither kind is present, including an empty
                // array, the title keeps its previous text.
                if (anyBanks && anyCashes)
                {
                    syncBlockTitleTextView.Text = "Синхронизация с банками и кассами:";
                }

                if (anyBanks && !anyCashes)
                {
                    syncBlockTitleTextView.Text = "Синхронизация с банками:";
                }

                if (!anyBanks && anyCashes)
                {
                    syncBlockTitleTextView.Text = "Синхронизация с кассами:";
                }

                // Stored last, so the next assignment is compared against what the rows now show.
                syncDataOld = value;
            }
        }

        public bool Visible
        {
            // The getter is true only for Visible, so a block set Invisible or Gone by other code
            // reads as false.
            set => SyncDataBlock.Visibility = value.ToVisible();
            get => SyncDataBlock.Visibility == ViewStates.Visible;
        }

        /// <summary>
        /// Binds one row's icon and time text to a MobileSyncData and tracks the previous entry so
        /// the icon is only reset when the source type changes.
        /// </summary>
        private class SyncDataItemViewHolder
        {
            private readonly ImageView imageView;
            private readonly TextView textView;
            private MobileSyncData oldData;
            private readonly Dictionary<MobileBankAccountAutomationType, Android.Graphics.Drawables.Drawable> bankIcons;
            private readonly Dictionary<MobileCashIntegrationProviderType, Android.Graphics.Drawables.Drawable> cashIcons;
            private readonly Android.Graphics.Drawables.Drawable unknowBank;


            public SyncDataItemViewHolder(View view, MobileSyncData data,
                Dictionary<MobileBankAccountAutomationType, Android.Graphics.Drawables.Drawable> bankIcons, Dictionary<MobileCashIntegrationProviderType, Android.Graphics.Drawables.Drawable> cashIcons, Android.Graphics.Drawables.Drawable unknowBank)
            {
                this.bankIcons = bankIcons;
                this.cashIcons = cashIcons;
                this.unknowBank = unknowBank;
                imageView = view.FindViewById<ImageView>(Resource.Id.imageView);
                textView = view.FindViewById<TextView>(Resource.Id.dateTime);
                
                Update(data);
            }

            public void Update(MobileSyncData data)
            {
                // On a day other than the current UTC day the row shows day and month, with the
                // year optional; on the same day it shows the time text with a suffix.
                var now = DateTime.UtcNow;
                var formattedDateString = data.Date.Date != now.Date
                    ? data.Date.FormatUtcAsDateAndMonthAndOptionalYear(false)
                    : $"{data.Date.FormatDateTime(now, DateFormat.Time)} назад";

                textView.Text = formattedDateString;

                // The icon is chosen on the first update and whenever the bank or cash type
                // differs from the previous entry; a change of date alone leaves the image
                // untouched.
                if (oldData == null
                    || !Equals(oldData.BankAutomationType, data.BankAutomationType)
                    || !Equals(oldData.CashProviderType, data.CashProviderType))
                {
                    // A bank type takes precedence over a cash type; a type with no entry in its
                    // dictionary falls through, and when nothing matches the fallback icon is
                    // used.
                    if (data.BankAutomationType != null && bankIcons.ContainsKey(data.BankAutomationType.Value))
                    {
                        imageView.SetImageDrawable(bankIcons[data.BankAutomationType.Value]);
                    }
                    else if (data.CashProviderType != null && cashIcons.ContainsKey(data.CashProviderType.Value))
                    {
                        imageView.SetImageDrawable(cashIcons[data.CashProviderType.Value]);
                    }
                    else
                    {
                        imageView.SetImageDrawable(unknowBank);
                    }
                }

                // Kept so the next Update can compare source types.
                oldData = data;
            }
        }
    }
}
