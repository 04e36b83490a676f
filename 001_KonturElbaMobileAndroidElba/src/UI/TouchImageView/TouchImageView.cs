/*
 * An image view that fits a bitmap to its bounds and lets the user pinch-zoom between 1x and 3x,
 * double-tap to toggle zoom, and drag the zoomed image. All transforms go into one Matrix shown as
 * ImageMatrix. saveScale tracks zoom relative to the fitted size, and origWidth/origHeight hold
 * that fitted size. After each gesture changes the matrix, FixTrans clamps the translation so the
 * image cannot leave its allowed range. Touches go to both gesture detectors first and are then
 * handled as drags and clicks; when canSlide is set, drags near the image's left or right edge
 * report whether outer sliding may take over.
 */
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.UI.TouchImageView
{
    public class TouchImageView : ImageView
    {
        private enum State
        {
            NONE, DRAG, ZOOM
        }
        
        /// <summary>
        /// DRAG lets one-finger moves pan the image. ZOOM is set when a pinch begins, and NONE when
        /// any finger lifts, so panning stops until the next Down.
        /// </summary>
        private State state = State.DRAG;
        private const float minScale = 1f;
        private const float doubleTapScale = 3.0f;
        private const float maxScale = 3.0f;
        /// <summary>
        /// Largest movement in pixels, exclusive, on each axis between Down and Up for the touch to
        /// count as a click.
        /// </summary>
        private const int CLICK = 3;
        /// <summary>
        /// Current zoom relative to the fitted size, clamped to minScale..maxScale by OnScale; 1
        /// means fitted and centred.
        /// </summary>
        private float saveScale = 1f;
        private Matrix matrix;
        private float[] transitionMatrix;
        private int viewWidth;
        private int viewHeight;
        /// <summary>
        /// Size of the fitted image at zoom 1. Multiplied by saveScale, it gives the on-screen
        /// content size that the clamping uses.
        /// </summary>
        private float origWidth;
        private float origHeight;
        /// <summary>
        /// The last non-zero size the view was measured at, so the refit runs only when the size
        /// actually changes.
        /// </summary>
        private int oldMeasuredWidth;
        private int oldMeasuredHeight;
        private ScaleGestureDetector mScaleDetector;
        private Context context;
        /// <summary>
        /// Optional receiver told during drags whether the image sits at an edge; while it is null,
        /// no slide notifications are sent.
        /// </summary>
        public IOffOnPublisher canSlide;
        private GestureDetector gestureDetector;
        /// <summary>
        /// last is the previous pointer position, used for drag deltas; start is the Down position,
        /// used for click detection.
        /// </summary>
        private readonly PointF last = new PointF();
        private readonly PointF start = new PointF();
        
        #region ConstructorsAndInicializations

        public TouchImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // The context field is still null at this point, so the view's own Context is used.
            SharedConstructing(Context);
        }

        public TouchImageView(Context context) : base(context)
        {
            SharedConstructing(context);
        }

        public TouchImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SharedConstructing(context);
        }

        public TouchImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            SharedConstructing(context);
        }

        public TouchImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            SharedConstructing(context);
        }

        public void SetImageStream(Stream stream)
        {
                // The stream is rewound if it can be and decoded as RGB_565 (2 bytes per pixel);
                // CenterImage then resets zoom to 1 and fits the new bitmap.
                var decodeStream = BitmapFactory.DecodeStream(stream.SeekStartIfCan(), ClipBounds, new BitmapFactory.Options { InPreferredConfig = Bitmap.Config.Rgb565 });
                SetImageBitmap(decodeStream.CompressImage());
                CenterImage();
        }

        /// <summary>
        /// Toggles zoom. If the image is zoomed in, the zoom-out comes from CenterImage, which
        /// rebuilds the fitted matrix after FixTrans. Otherwise saveScale is 1, so posting a scale
        /// of 3 gives 3x.
        /// </summary>
        private bool OnDoubleTap(MotionEvent e)
        {
            var scaled = saveScale > minScale;
            if (scaled)
            {
                saveScale = minScale;
                matrix.PostScale(saveScale, saveScale, viewWidth / 2f, viewHeight / 2f);
            }
            else
            {
                saveScale = doubleTapScale;
                var x = e.GetX();
                var y = e.GetY();
                // On an axis where the image stays smaller than the view even at 3x, it zooms
                // around the view centre instead of the tap point. Example: origWidth 300 in a
                // 1080 view gives 900 < 1080, so x becomes 540.
                if (saveScale * origWidth < viewWidth)
                    x = viewWidth / 2f;
                if (saveScale * origHeight < viewHeight)
                    y = viewHeight / 2f;
                matrix.PostScale(saveScale, saveScale, x, y);
            }

            FixTrans();
            if (scaled)
                CenterImage();
            // The touch handler ignores what the gesture detector returns, so this value does not
            // change touch handling.
            return false;
        }
        public void ZoomOut()
        {
            // Multiplying by 0 always lands below minScale, so saveScale becomes 1 and the factor
            // becomes 1/origSaveScale. Example: from 3x the factor is 0.333, which shrinks the
            // image around the centre before CenterImage refits it.
            var origSaveScale = saveScale;
            var mScaleFactor = 0.0f;
            saveScale *= mScaleFactor;
            if (saveScale > maxScale)
            {
                saveScale = maxScale;
                mScaleFactor = maxScale / origSaveScale;
            }
            else if (saveScale < minScale)
            {
                saveScale = minScale;
                mScaleFactor = minScale / origSaveScale;
            }
            matrix.PostScale(mScaleFactor, mScaleFactor, viewWidth / 2f, viewHeight / 2f);
            FixTrans();
            ImageMatrix = matrix;
            CenterImage();
        }

        /// <summary>
        /// Fits the drawable inside the view at its own aspect ratio, centres it, resets zoom to 1
        /// and stores the fitted size. Example: a 2000x1000 image in a 1000x1000 view gives ratios
        /// 0.5 and 1, so the scale is 0.5, the offset is (0, 250), and origWidth and origHeight
        /// become 1000 and 500.
        /// </summary>
        private void CenterImage()
        {
            saveScale = minScale;
            var drawable = Drawable;
            // With no drawable or a zero intrinsic size there is nothing to fit; the matrix and
            // fitted size stay as they were, though saveScale has already been reset.
            if (drawable == null || drawable.IntrinsicWidth == 0 || drawable.IntrinsicHeight == 0)
                return;

            var originalWidth = drawable.IntrinsicWidth;
            var originalHeight = drawable.IntrinsicHeight;
            var widthRatio = viewWidth / (float)originalWidth;
            var heightRatio = viewHeight / (float)originalHeight;
            var scaleX = Math.Min(widthRatio, heightRatio);

            matrix.SetScale(scaleX, scaleX);

            var scaledImageHeight = viewHeight - (scaleX * originalHeight);
            var scaledImageWidth = viewWidth - (scaleX * originalWidth);

            scaledImageHeight /= 2.0f;
            scaledImageWidth /= 2.0f;

            matrix.PostTranslate(scaledImageWidth, scaledImageHeight);

            origWidth = viewWidth - (2.0f * scaledImageWidth);
            origHeight = viewHeight - (2.0f * scaledImageHeight);
            ImageMatrix = matrix;
        }

        private bool OnTouchSharedConstructing(View v, MotionEvent motionEvent)
        {
            // Both detectors see every event before the drag handling below, so a double tap or
            // pinch updates the matrix and state first.
            gestureDetector.OnTouchEvent(motionEvent);
            mScaleDetector.OnTouchEvent(motionEvent);
            var curr = new PointF(motionEvent.GetX(), motionEvent.GetY());

            switch (motionEvent.Action)
            {
                case MotionEventActions.Down:
                    last.Set(curr);
                    start.Set(last);
                    state = State.DRAG;
                    break;

                case MotionEventActions.Move:
                    // During a pinch the state is ZOOM, so one-finger panning is skipped until the
                    // next Down.
                    if (state == State.DRAG)
                    {
                        float deltaX = curr.X - last.X;
                        float deltaY = curr.Y - last.Y;
                        // On an axis where the zoomed content fits inside the view the delta is
                        // dropped, so a fitted image cannot be panned.
                        var fixTransX = GetFixDragTrans(deltaX, viewWidth, origWidth * saveScale);
                        var fixTransY = GetFixDragTrans(deltaY, viewHeight, origHeight * saveScale);
                        var oldValues = new float[9];
                        var newValues = new float[9];
                        // X is applied alone first, so comparing the matrix before and after shows
                        // what the horizontal step did for the slide checks.
                        matrix.GetValues(oldValues);
                        matrix.PostTranslate(fixTransX, 0);
                        matrix.GetValues(newValues);

                        // width is the horizontal travel range: the content width when it fits,
                        // otherwise how far it overflows. Example: content 3240 in a 1080 view
                        // gives 2160, the absolute translation at which the right edges line up.
                        float width = System.Math.Abs(origWidth * saveScale) < viewWidth ? System.Math.Abs(origWidth * saveScale) : Math.Abs(origWidth * saveScale - viewWidth);
                        // Absolute X translations before and after the X step: 0 means the image's
                        // left edge is flush with the view, and width means its right edge is.
                        var newTranslate = Math.Abs(oldValues[Matrix.MtransX]);
                        var oldTranslate = Math.Abs(newValues[Matrix.MtransX]);
                        if (canSlide != null)
                        {
                            // Within 20 raw pixels of either edge, the listener learns which edge
                            // applies. A translation of exactly 0 or no change reports On, near
                            // the left edge reports OnLeftSlide, and near the right edge reports
                            // OnRightSlide.
                            if (newTranslate.IsEquals(0) ||
                                oldTranslate.IsEquals(0) ||
                                newTranslate.IsEquals(width) ||
                                oldTranslate.IsEquals(width) ||
                                newTranslate >= width - 20 ||
                                oldTranslate >= width - 20 ||
                                newTranslate <= 20 ||
                                oldTranslate <= 20)
                            {
                                if (oldTranslate.IsEquals(0) || newTranslate.IsEquals(oldTranslate))
                                    canSlide.On();
                                else if (newTranslate <= 20 || oldTranslate <= 20)
                                    canSlide.OnLeftSlide();
                                else if (newTranslate.IsEquals(width) ||
                                    oldTranslate.IsEquals(width) ||
                                    newTranslate >= width - 20 ||
                                    oldTranslate >= width - 20)
                                    canSlide.OnRightSlide();
                                else
                                    canSlide.On();
                            }
                            else if (Math.Abs(deltaX) > 0 && fixTransX.IsEquals(0) && oldValues[Matrix.MtransX].IsEquals(newValues[Matrix.MtransX]))
                            {
                                    // Reached away from the edges when a horizontal finger move
                                    // produced no translation because the content fits
                                    // horizontally; any other pan reports Off so the image keeps
                                    // the gesture.
                                    canSlide.On();
                            }
                            else
                                canSlide.Off();
                        }
                        // Y is applied after the slide checks, then FixTrans pulls any overshoot
                        // on either axis back into range.
                        matrix.PostTranslate(0, fixTransY);
                        FixTrans();
                        last.Set(curr.X, curr.Y);
                    }
                    break;

                case MotionEventActions.Up:
                    state = State.NONE;
                    // Example: a finger that moved 2 px on both axes counts as a click; 3 px on
                    // either axis does not.
                    int xDiff = (int)Math.Abs(curr.X - start.X);
                    int yDiff = (int)Math.Abs(curr.Y - start.Y);
                    if (xDiff < CLICK && yDiff < CLICK)
                        PerformClick();
                    break;

                // Lifting a secondary finger stops panning until a fresh Down resets last, so the
                // remaining finger is never measured against another finger's position.
                case MotionEventActions.PointerUp:
                case MotionEventActions.Pointer2Up:
                case MotionEventActions.Pointer3Up:
                    state = State.NONE;
                    break;
            }

            // Returning true consumes every event, which keeps the rest of the gesture stream
            // coming to this view.
            ImageMatrix = matrix;
            Invalidate();
            return true;
        }

        /// <summary>
        /// Every constructor runs this. It creates the detectors and the matrix the other methods
        /// rely on, and ScaleType.Matrix makes ImageView draw with ImageMatrix instead of its own
        /// scaling.
        /// </summary>
        private void SharedConstructing(Context newContext)
        {
            gestureDetector = new GestureDetector(new DoubleTapGestureListener(OnDoubleTap));
            Clickable = true;
            context = newContext;
            mScaleDetector = new ScaleGestureDetector(newContext, new ScaleListener(OnScaleBegin, OnScale));
            matrix = new Matrix();
            // Reused buffer that FixTrans reads matrix values into.
            transitionMatrix = new float[9];
            ImageMatrix = matrix;
            SetScaleType(ScaleType.Matrix);
            SetOnTouchListener(new TouchListener(OnTouchSharedConstructing));
        }

        /// <summary>
        /// Returns 0 when the content is no larger than the view on that axis, otherwise the raw
        /// delta; FixTrans enforces the bounds afterwards.
        /// </summary>
        private static float GetFixDragTrans(float delta, float viewSize, float contentSize)
        {
            if (contentSize <= viewSize)
                return 0;

            return delta;
        }

        private bool OnScaleBegin()
        {
            state = State.ZOOM;
            return true;
        }

        /// <summary>
        /// Multiplies saveScale by the detector's factor and clamps it to 1..3, adjusting the
        /// factor so the matrix gets exactly the clamped change. Example: at 2.5 with factor 1.4,
        /// 3.5 exceeds 3, so saveScale becomes 3 and the factor 1.2.
        /// </summary>
        private bool OnScale(ScaleGestureDetector detector)
        {
            var mScaleFactor = detector.ScaleFactor;
            var origScale = saveScale;
            saveScale *= mScaleFactor;
            if (saveScale > maxScale)
            {
                saveScale = maxScale;
                mScaleFactor = maxScale / origScale;
            }
            else if (saveScale < minScale)
            {
                saveScale = minScale;
                mScaleFactor = minScale / origScale;
            }
            // While the zoomed image is no larger than the view on either axis, it scales around
            // the view centre; once it overflows on both axes, it zooms around the pinch focus.
            if (origWidth * saveScale <= viewWidth || origHeight * saveScale <= viewHeight)
                matrix.PostScale(mScaleFactor, mScaleFactor, viewWidth / 2f, viewHeight / 2f);
            else
                matrix.PostScale(mScaleFactor, mScaleFactor, detector.FocusX, detector.FocusY);

            FixTrans();

            // Back at 1x, CenterImage rebuilds the fitted, centred matrix.
            if (saveScale.IsEquals(minScale))
                CenterImage();

            return true;
        }

        /// <summary>
        /// Records the view size. Only when the size changes to a non-zero value, and only at 1x,
        /// is the image refitted the way CenterImage does it; a zoomed image keeps its matrix and
        /// is only clamped.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);


            // The sizes come from the specs, not from MeasuredWidth/MeasuredHeight.
            viewWidth = MeasureSpec.GetSize(widthMeasureSpec);
            viewHeight = MeasureSpec.GetSize(heightMeasureSpec);

            // Rescales image on rotation
            if (oldMeasuredWidth == viewWidth && oldMeasuredHeight == viewHeight
                                              || viewWidth == 0 || viewHeight == 0)
                return;
            // Stored only after the zero check, so a zero-sized pass does not block the next real
            // one.
            oldMeasuredHeight = viewHeight;
            oldMeasuredWidth = viewWidth;

            if (saveScale.IsEquals(minScale))
            {
                //Fit to screen.
                var drawable = Drawable;
                if (drawable == null || drawable.IntrinsicWidth == 0 || drawable.IntrinsicHeight == 0)
                    return;
                var originalWidth = drawable.IntrinsicWidth;
                var originalHeight = drawable.IntrinsicHeight;
                var widthRatio = viewWidth / (float) originalWidth;
                var heightRatio = viewHeight / (float) originalHeight;
                var scaleX = Math.Min(widthRatio, heightRatio);

                matrix.SetScale(scaleX, scaleX);

                var scaledImageHeight = viewHeight - (scaleX * originalHeight);
                var scaledImageWidth = viewWidth - (scaleX * originalWidth);

                scaledImageHeight /= 2;
                scaledImageWidth /= 2;

                matrix.PostTranslate(scaledImageWidth, scaledImageHeight);

                origWidth = viewWidth - 2 * scaledImageWidth;
                origHeight = viewHeight - 2 * scaledImageHeight;
                ImageMatrix = matrix;
            }

            FixTrans();
        }

        /// <summary>
        /// Reads the current translation and shifts each axis back into the range getFixTrans
        /// allows for the zoomed content size; nothing is posted when both corrections are zero.
        /// </summary>
        private void FixTrans()
        {
            matrix.GetValues(transitionMatrix);
            var transX = transitionMatrix[Matrix.MtransX];
            var transY = transitionMatrix[Matrix.MtransY];
            var fixedTransX = getFixTrans(transX, viewWidth, origWidth * saveScale);
            var fixedTransY = getFixTrans(transY, viewHeight, origHeight * saveScale);
            if (fixedTransX.IsNotEquals(0) || fixedTransY.IsNotEquals(0))
                matrix.PostTranslate(fixedTransX, fixedTransY);
        }

        /// <summary>
        /// Content that fits may sit anywhere from 0 to viewSize-contentSize; larger content may
        /// range from viewSize-contentSize to 0, so no gap shows at an edge. Example: content 1500
        /// in a 1000 view allows -500..0, so a translation of 100 returns -100 and -700 returns
        /// 200.
        /// </summary>
        private static float getFixTrans(float trans, float viewSize, float contentSize)
        {
            float minTrans;
            float maxTrans;

            if (contentSize <= viewSize)
            {
                minTrans = 0;
                maxTrans = viewSize - contentSize;
            }
            else
            {
                minTrans = viewSize - contentSize;
                maxTrans = 0;
            }

            if (trans < minTrans)
                return -trans + minTrans;
            if (trans > maxTrans)
                return -trans + maxTrans;
            return 0;
        }
        #endregion
    }
}
