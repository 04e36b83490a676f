/*
 * ImageView that loads its bitmap from an async factory. Assigning ImageSource starts the factory
 * on a thread-pool task, and the result is posted back to the view to be set with SetImageBitmap.
 * Each assignment starts a separate load with no cancellation, so the image shown is whichever
 * bitmap is posted last.
 */
using System;
using System.Threading.Tasks;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class AsyncImageView : ImageView
    {
        private Func<Task<Bitmap>> imageSource;

        /// <summary>
        /// Constructor used by the runtime when wrapping an existing Java object.
        /// </summary>
        protected AsyncImageView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public AsyncImageView(Context context)
            : base(context)
        {
        }

        public AsyncImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public AsyncImageView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public AsyncImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public Func<Task<Bitmap>> ImageSource
        {
            get => this.imageSource;
            set
            {
                this.imageSource = value;
                Task.Run(this.StartLoadingBitmap);
            }
        }

        private async Task StartLoadingBitmap()
        {
            var bitmap = await this.imageSource();
            // Post runs the assignment on the view's UI thread, where views must be changed.
            this.Post(() => this.SetImageBitmap(bitmap));
        }
    }
}
