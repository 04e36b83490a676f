/*
 * Shows the files queued for document recognition as a two-column grid and passes taps, deletions
 * and menu commands to DocumentRecognitionViewModel. Bind sets up the grid, and the binder then
 * pushes Model.Files into adapterItems, which hands the array to RecognitionAdapter. The adapter
 * inflates a ViewHolder per row and fills it in UpdateData. Each row shows a thumbnail, a
 * failed-image mark, a generic document icon or an add-file placeholder. Thumbnails are decoded
 * once per file name and kept in the adapter's cache. The item decoration only adjusts the spacing
 * around each cell.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.DocumentsRecognition;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.Storage;
using Debug = System.Diagnostics.Debug;
using StringHelpers = Kontur.Elba.Mobile.Core.Helpers.StringHelpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.DocumentsRecognition
{
    /// <summary>
    /// Spaces cells in a two-column grid. Outer edges get BorderPadding, the gap between the
    /// columns is split in half between its two cells, and only the first row gets top space. For
    /// position 3, position % 2 is 1, so Left is 15, Right is 10, Top is 0 and Bottom is 30.
    /// </summary>
    public class TwoColumnSpacingDecoration : RecyclerView.ItemDecoration
    {
        private const int BorderPadding = 10;

        private const int InnerSpace = 30;
        private const int BottomSpace = 30;

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            var position = parent.GetChildAdapterPosition(view);
            var positionInRow = position % 2;

            // Each side of the column gap gets InnerSpace / 2 = 15, so two neighbouring cells add
            // up to the full 30.
            outRect.Right = positionInRow == 0 ? InnerSpace / 2 : BorderPadding;
            outRect.Left = positionInRow == 1 ? InnerSpace / 2 : BorderPadding;
            outRect.Bottom = BottomSpace;
            // Positions 0 and 1 form the first row; every later row relies on the bottom space of
            // the row above it.
            outRect.Top = position < 2 ? BottomSpace : 0;
        }
    }
    
    [InnerPageStyle(null)]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class DocumentRecognitionActivity : BaseElbaActivity<DocumentRecognitionViewModel>
    {
        /// <summary>
        /// Raised by the recognize menu item; Bind subscribes the model's GoToRecognize to it, so
        /// the menu reaches the model only through this event.
        /// </summary>
        private event Action OnRecognizeClick;
        private RecyclerView recyclerView;
        private RecognitionAdapter adapter;
        private Button cancelButton;
        private View cancelButtonBlock;
        private View progressBar;
        /// <summary>
        /// Tells the adapterItems setter whether the first list has already arrived, so the initial
        /// fill does not scroll.
        /// </summary>
        private bool firstTimeItemsSetted;
        
        protected override int GetLayoutId()
        {
            return Resource.Layout.DocumentRecognition;
        }
        
        protected override void OnActivityCreate()
        {
            recyclerView = FindViewById<RecyclerView>(Resource.Id.RecognitionImages);
            cancelButtonBlock = this.FindViewById(Resource.Id.cancelButtonBlock);
            cancelButton = FindViewById<Button>(Resource.Id.cancelButton);
            progressBar = this.FindViewById(Resource.Id.progressBar);
        }
        
        public override void Bind(ModelBinder binder)
        {
            // The span count of 2 must match the % 2 arithmetic in TwoColumnSpacingDecoration.
            var layoutManager = new GridLayoutManager(this, 2);
            recyclerView.SetLayoutManager(layoutManager);
            recyclerView.AddItemDecoration(new TwoColumnSpacingDecoration());

            adapter = new RecognitionAdapter(LayoutInflater);
            recyclerView.SetAdapter(adapter);
            
            // Model.Files is copied into an array and delivered through the adapterItems property,
            // which decides whether to scroll.
            binder.Bind(() => adapterItems, () => Model.Files.ToArray());
            binder.Bind(() => progressBar.Visibility, () => Model.LoadingOldImagesInProgress.ToVisible());
            binder.Bind(() => cancelButtonBlock.Visibility, () => (!Model.IsOfferRecognition).ToVisible());
            binder.Bind(() => cancelButton.Text, () => Model.CancelButtonTitle);
            // Deleting is allowed only while recognition is offered, which is the same condition
            // that hides the cancel block.
            binder.Bind(() => adapter.CanDeleteFile, () => Model.IsOfferRecognition);

            binder.BindAction(cancelButton.OnClick(), () => Model.GoToCancelOrDeleteRecognition());
            binder.BindAction(action => OnRecognizeClick += action, () => Model.GoToRecognize());
            binder.BindAction<DocumentRecognitionItem>(
                action => adapter.OnItemClick = action,
                data => Model.GoToViewFile(data));
            binder.BindAction<DocumentRecognitionItem>(
                action => adapter.OnDeleteClick = action,
                data => Model.GoToDeleteFile(data));
        }
        
        /// <summary>
        /// Binding target for the file list; it hands the array to the adapter and scrolls to the
        /// end when the count changes after the first fill. Going from 3 items to 4 scrolls to
        /// position 3; the first fill and a same-length update do not scroll.
        /// </summary>
        public DocumentRecognitionItem[] adapterItems
        {
            get => adapter.Items;
            set
            {
                // Read before the items are replaced; on the first call adapter.Items is null, so
                // oldLength is 0.
                var oldLength = adapter.Items?.Length ?? 0;
                adapter.Items = value;
                if (firstTimeItemsSetted && oldLength != value.Length)
                {
                    recyclerView.ScrollToPosition(value.Length - 1);
                }
                else
                {
                    firstTimeItemsSetted = true;
                }
            }
        }
        
        /// <summary>
        /// The recognize and refresh items take their visibility from the model only when the menu
        /// is created.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
	        MenuInflater.Inflate(Resource.Menu.DocumentRecognition, menu);
	        var recognizeOption = menu.FindItem(Resource.Id.recognize);
	        var refreshOption = menu.FindItem(Resource.Id.refreshRecognition);
	        recognizeOption.SetVisible(Model.IsOfferRecognition);
	        refreshOption.SetVisible(Model.InProcessRecognitionTask);

	        return base.OnCreateOptionsMenu(menu);
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
	        if (item.ItemId == Resource.Id.recognize)
	        {
		        OnRecognizeClick?.Invoke();
		        return true;
	        }

	        return base.OnOptionsItemSelected(item);
        }
    }
    
    /// <summary>
    /// Feeds DocumentRecognitionItem rows to the grid and reports clicks to OnItemClick and
    /// OnDeleteClick along with the row's item.
    /// </summary>
    public class RecognitionAdapter : RecyclerView.Adapter
    {
        public bool CanDeleteFile { get; set; }
        
        public Action<DocumentRecognitionItem> OnItemClick { private get; set; }
        public Action<DocumentRecognitionItem> OnDeleteClick { private get; set; }

        private DocumentRecognitionItem[] items;

        public DocumentRecognitionItem[] Items
        {
            get => items;
            set
            {
                items = value;
                // Every assignment redraws all rows instead of computing individual changes.
                NotifyDataSetChanged();
            }
        }

        public override int ItemCount => Items.Length;

        private readonly LayoutInflater layoutInflater;
        /// <summary>
        /// Thumbnails keyed by file name and kept for the adapter's lifetime. Nothing here removes
        /// entries, so two files with the same name share one bitmap.
        /// </summary>
        private readonly ConcurrentDictionary<string, Bitmap> imageCache = new ConcurrentDictionary<string, Bitmap>();
        private readonly OnClickListener onItemClickListener;
        private readonly OnClickListener onDeleteClickListener;

        public RecognitionAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;

            // One listener instance serves every row; UpdateData stores each row's current
            // position in its views' Tag.
            onItemClickListener = new OnClickListener(position =>
            {
                // The length check skips a position beyond a list that has shrunk since the row
                // was bound.
                if (OnItemClick != null && Items.Length > position)
                {
                    OnItemClick?.Invoke(Items[position]);
                }
            });

            onDeleteClickListener = new OnClickListener(position =>
            {
                if (OnDeleteClick != null && Items.Length > position)
                {
                    OnDeleteClick?.Invoke(Items[position]);
                }
            });
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // Skips a position past the end of the current array.
            if (position >= Items.Length)
            {
                return;
            }

            var item = Items[position];
            var holder = (ViewHolder)viewHolder;
            holder.UpdateData(item, position, CanDeleteFile, imageCache);
        }
        
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = layoutInflater.Inflate(Resource.Layout.RecognitionImage, parent, false);
            var holder = new ViewHolder(view);
            // Both listeners are attached once, when the holder is created; per-row data is set
            // later in UpdateData.
            holder.DeleteButton.SetOnClickListener(onDeleteClickListener);
            holder.ItemView.SetOnClickListener(onItemClickListener);

            return holder;
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public View DeleteButton { get; }
            private readonly ImageView ImageView;
            private readonly TextView FileNameTextView;

            public ViewHolder(View itemView) : base(itemView)
            {
                DeleteButton = itemView.FindViewById<View>(Resource.Id.deleteButton);
                ImageView = itemView.FindViewById<ImageView>(Resource.Id.imageImageView);
                FileNameTextView = itemView.FindViewById<TextView>(Resource.Id.fileNameText);
            }
            
            /// <summary>
            /// Fills a row from its item. With a file, the name is shown, the delete button follows
            /// canDeleteFile, and the picture is a thumbnail, a failed-image mark or a document
            /// icon. Without a file, the row becomes the add-attachment cell with no name and no
            /// delete button.
            /// </summary>
            public void UpdateData(DocumentRecognitionItem data, int position, bool canDeleteFile, ConcurrentDictionary<string, Bitmap> imageCache)
            {
                // Holders are reused for other positions, so the Tag is rewritten on every bind.
                ItemView.Tag = position;
                DeleteButton.Tag = position;
                if (data.File != null)
                {
                    FileNameTextView.Text = data.File.FileName;
                    FileNameTextView.Visibility = ViewStates.Visible;
                    DeleteButton.Visibility = canDeleteFile.ToVisible();

                    // Only names accepted by FileNameIsImage get a decoded thumbnail; other files
                    // show a centred icon.
                    if (StringHelpers.FileNameIsImage(data.File.FileName))
                    {
                        ImageView.SetScaleType(ImageView.ScaleType.FitCenter);
                        
                        if (data.File.IsFailed)
                        {
                            ImageView.SetImageResource(Resource.Drawable.image_failed_add);
                        }
                        else
                        {
                            ImageView.SetImageBitmap(GetImage(data.File, imageCache));
                        }
                    }
                    else
                    {
                        ImageView.SetScaleType(ImageView.ScaleType.Center);
                        ImageView.SetImageResource(Resource.Drawable.document);
                    }
                }
                else
                {
                    ImageView.SetScaleType(ImageView.ScaleType.FitCenter);
                    
                    FileNameTextView.Visibility = ViewStates.Invisible;
                    DeleteButton.Visibility = ViewStates.Gone;
                    ImageView.SetImageResource(Resource.Drawable.add_attachment);
                }
            }

            /// <summary>
            /// Decodes, rotates, crops to the top square and shrinks the file's bytes, but only the
            /// first time a file name is seen; later calls return the cached bitmap. GetOrAdd may
            /// run the factory more than once for the same name under concurrent calls, but keeps
            /// only one result.
            /// </summary>
            private Bitmap GetImage(FileAttachResult file, ConcurrentDictionary<string, Bitmap> cache)
            {
                return cache.GetOrAdd(file.FileName, _ =>
                {
                    // Rgb565 stores 2 bytes per pixel instead of the 4 used by ARGB_8888, which
                    // halves decode memory.
                    var options = new BitmapFactory.Options
                    {
                        InPreferredConfig = Bitmap.Config.Rgb565
                    };

                    // The intermediate bitmaps are disposed when the using blocks end; only the
                    // result of CompressByLargeEdge is returned and cached.
                    using (var resizedMinimizedBitmap = ImageHelpers.RotateImage(
                        file.Bytes,
                        ImageHelpers.BitmapFromByteArray(file.Bytes, options)))
                    using (var squaredImage = resizedMinimizedBitmap.ClipTopSquare())
                    {
                        // 400 is passed as the size for the larger edge.
                        return squaredImage.CompressByLargeEdge(400);
                    }
                });
            }
        }
    }
}
