/*
 * Keeps in-memory image caches keyed by file path or content uri: raw bytes, small square rounded
 * bitmaps, large scaled bitmaps, and round avatars downloaded over HTTP. The bitmap getters take
 * bytes from GetImageRawBytes, which fills bytesCache from private file storage or a content
 * resolver, then decode, resize and store the result. Before adding, ClearCacheIfNeed swaps a
 * cache for an empty dictionary once it holds more than maxSize entries, so size is bounded by
 * wholesale replacement rather than eviction. Downloads are serialised by a one-permit semaphore
 * and their bitmaps posted to the main thread. Clear disposes cached bitmaps and resets every
 * cache except the downloaded one.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Storage;
using Uri = Android.Net.Uri;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class ImagesCache
    {
        private readonly Handler handler;
        private readonly IFilesService filesService;
        private readonly ILog log;
        /// <summary>
        /// Entry limit shared by all four caches; a cache is replaced once its length exceeds 100,
        /// for example on the call that finds 101 entries.
        /// </summary>
        private readonly int maxSize;
        /// <summary>
        /// These four are reassigned, not cleared, by ClearCacheIfNeed and Clear, so code that read
        /// a field before a swap keeps working on the old dictionary.
        /// </summary>
        private ConcurrentDictionary<string, Bitmap> bigCompressedRoundedBitmapsCache;
        private ConcurrentDictionary<string, Bitmap> smallBitmapsCache;
        private ConcurrentDictionary<string, byte[]> bytesCache;
        private ConcurrentDictionary<string, Bitmap> fromInternetImagesCache;
        /// <summary>
        /// Each lock object guards the replace step of one cache. disposeSync is taken only by
        /// Clear.
        /// </summary>
        private readonly object clearBytesCacheSync;
        private readonly object clearSmallBitmapsCacheSync;
        private readonly object clearBigCompressedBitmapsCacheSync;
        private readonly object disposeSync;
        /// <summary>
        /// The HttpClient is created on the first download only, through the injected constructor.
        /// </summary>
        private readonly Lazy<HttpClient> httpClient;
        /// <summary>
        /// A single permit, so only one download, including its cache check, runs at a time.
        /// </summary>
        private readonly SemaphoreSlim loadImageSync;

        public ImagesCache(IFilesService filesService, IHttpClientConstructor clientConstructor, ILog log)
        {
            this.filesService = filesService;
            this.log = log;
            maxSize = 100;
            smallBitmapsCache = new ConcurrentDictionary<string, Bitmap>();
            bytesCache = new ConcurrentDictionary<string, byte[]>();
            fromInternetImagesCache = new ConcurrentDictionary<string, Bitmap>();
            bigCompressedRoundedBitmapsCache = new ConcurrentDictionary<string, Bitmap>();

            clearBytesCacheSync = new object();
            clearSmallBitmapsCacheSync = new object();
            clearBigCompressedBitmapsCacheSync = new object();
            disposeSync = new object();
            httpClient = new Lazy<HttpClient>(clientConstructor.CreateDriveHttpClient);
            loadImageSync = new SemaphoreSlim(1);

            // Bound to the main looper, so bitmaps loaded on background tasks are set on
            // ImageViews from the UI thread.
            handler = new Handler(Looper.MainLooper);
        }

        public void PutImageRawBytes(string path, byte[] bytes)
        {
            ClearCacheIfNeed(clearBytesCacheSync, ref bytesCache);

            bytesCache.AddOrUpdate(path, bytes, (s, b) => b);
        }

        public byte[] GetImageRawBytes(Uri uri)
        {
            ClearCacheIfNeed(clearBytesCacheSync, ref bytesCache);

            var contentResolver = ActivityKeeper.Instance.Activity.ContentResolver;
            // Below API 28 the image is decoded through MediaStore and re-encoded as PNG. The
            // quality argument 0 has no effect for lossless PNG. This decode runs before the cache
            // lookup, so it happens even when the key is already cached. From API 28 on, the
            // stream bytes are read only on a miss.
            if ((int) Build.VERSION.SdkInt < 28)
            {
                var bitmap = MediaStore.Images.Media.GetBitmap(contentResolver, uri);

                var tempBitmapStream = new MemoryStream();
                bitmap.Compress(Bitmap.CompressFormat.Png, 0, tempBitmapStream);
                var bitmapData = tempBitmapStream.ToArray();

                return bytesCache.GetOrAdd(GetUriKey(uri), key => bitmapData);
            }

            return bytesCache.GetOrAdd(
                GetUriKey(uri),
                key =>
                {
                    try
                    {
                        using (var stream = contentResolver.OpenInputStream(uri))
                            return stream.ReadToEnd();
                    }
                    catch (Exception e)
                    {
                        // Logged and rethrown, so nothing is cached under this key and a later
                        // call for the same uri tries again.
                        log.Warning("ImagesCache failed to read uri stream", e);
                        throw;
                    }
                });
        }

        public byte[] GetImageRawBytes(string path)
        {
            ClearCacheIfNeed(clearBytesCacheSync, ref bytesCache);

            return bytesCache.GetOrAdd(
                path,
                key =>
                {
                    // Read from private local storage only when path is not yet in bytesCache. Any
                    // error from opening or reading propagates to the caller and nothing is
                    // cached.
                    using (var stream = filesService.Open(key, FileStorageMode.PrivateLocal))
                        return stream.ReadToEnd();
                });
        }

        /// <summary>
        /// These checks only look up keys and load nothing. A later swap by ClearCacheIfNeed can
        /// drop an entry they reported.
        /// </summary>
        public bool ContainsBigCompressedBitmap(string path)
        {
            return bigCompressedRoundedBitmapsCache.ContainsKey(path);
        }

        public bool ContainsImageRawBytes(string path)
        {
            return bytesCache.ContainsKey(path);
        }

        public bool ContainsSmallSquareBitmapRounded(string path)
        {
            return smallBitmapsCache.ContainsKey(path);
        }

        /// <summary>
        /// Fire and forget: an empty url does nothing. If the download fails, the exception stays
        /// in the unawaited Task.Run task and the view keeps its current image.
        /// </summary>
        public void LoadSmallRoundImageInto(string url, ImageView imageView)
        {
            ClearCacheIfNeed(loadImageSync, ref fromInternetImagesCache);
            if (url.IsFilled())
                Task.Run(async () =>
                {
                    var loadedBitmap = await LoadSmallRoundImageAsync(url);
                    // Views may only be touched on the UI thread, so the result is posted through
                    // the main-looper handler.
                    handler.Post(() => imageView.SetImageBitmap(loadedBitmap));
                });
        }

        private async Task<Bitmap> LoadSmallRoundImageAsync(string url)
        {
            // The cache check sits inside the semaphore, so a second request for a url already
            // being fetched waits, then finds it cached instead of downloading again.
            await loadImageSync.WaitAsync();
            try
            {
                if (fromInternetImagesCache.TryGetValue(url, out var cachedBitmap))
                    return cachedBitmap;

                // A 10-second timeout covers GetAsync. ReadAsByteArrayAsync is not given the
                // token.
                var cancellationTokenSource = new CancellationTokenSource(10_000);
                try
                {
                    var response = await httpClient.Value.GetAsync(url, cancellationTokenSource.Token);
                    var content = await response.Content.ReadAsByteArrayAsync();
                    // Decoded, scaled by its smaller edge with 200 as the target, then cut to a
                    // circle. The decoded and scaled bitmaps are disposed when the using blocks
                    // end, and only roundedBitmap is cached and returned.
                    using (var decodeByteArrayAsync = await BitmapFactory.DecodeByteArrayAsync(
                        content,
                        0,
                        content.Length))
                    using (var compressedBitmap = BitmapHelpers.CompressByMinEdge(decodeByteArrayAsync, 200))
                    {
                        var roundedBitmap = BitmapHelpers.ToCircle(compressedBitmap);
                        fromInternetImagesCache.TryAdd(url, roundedBitmap);

                        return roundedBitmap;
                    }
                }
                finally
                {
                    cancellationTokenSource?.Dispose();
                }
            }
            catch (Exception e)
            {
                log.Warning("ImagesCache throws unexpected error", e);
                throw;
            }
            finally
            {
                // Released on success and on failure alike, so one failed download does not block
                // later loads.
                loadImageSync.Release();
            }
        }

        /// <summary>
        /// Returns null at once if already cancelled. A cache hit is returned before any clearing.
        /// On a miss, the bitmap is decoded and stored even if cancellation arrives meanwhile, so
        /// the work is kept for the next call, but null is returned.
        /// </summary>
        public async Task<Bitmap> GetBigCompressedRoundedBitmap(string path, CancellationToken token)
        {
            if (token.IsCancellationRequested)
                return null;

            if (bigCompressedRoundedBitmapsCache.TryGetValue(path, out var result))
                return result;

            ClearCacheIfNeed(clearBigCompressedBitmapsCacheSync, ref bigCompressedRoundedBitmapsCache);

            var bytes = GetImageRawBytes(path);
            var bitmap = await DecodeByteArrayAsync(bytes);
            // Scaled by its larger edge with 1500 as the target.
            var compressed = BitmapHelpers.CompressByLargeEdge(bitmap, 1500);

            bigCompressedRoundedBitmapsCache.TryAdd(path, compressed);

            return token.IsCancellationRequested ? null : compressed;
        }

        /// <summary>
        /// Content uris are keyed by their path when it is not null, otherwise by their full
        /// string. The same key is used in bytesCache and smallBitmapsCache.
        /// </summary>
        private string GetUriKey(Uri uri)
        {
            return uri.Path ?? uri.ToString() ?? uri.GetHashCode().ToString();
        }

        /// <summary>
        /// Work runs on a task started with the token. If the token is cancelled before the task
        /// starts, awaiting it throws OperationCanceledException rather than returning null.
        /// </summary>
        public async Task<Bitmap> GetSmallSquareBitmapRounded(Uri uri, Context context, CancellationToken token)
        {
            if (token.IsCancellationRequested)
                return null;

            if (smallBitmapsCache.TryGetValue(GetUriKey(uri), out var result))
                return result;

            ClearCacheIfNeed(clearSmallBitmapsCacheSync, ref smallBitmapsCache);

            return await Task.Factory.StartNew(
                () =>
                {
                    byte[] bytes = GetImageRawBytes(uri);

                    // Pipeline: decode, scale by the larger edge with 300 as the target, crop to a
                    // square, rotate (RotateImage also receives the original bytes), then round
                    // with a radius of 2 dp converted to pixels, for example 6 px at density 3.
                    // The intermediates are disposed and only the rounded result is kept.
                    using (var originalBitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length))
                    using (var compressedBitmap = BitmapHelpers.CompressByLargeEdge(originalBitmap, 300))
                    using (var squared = BitmapHelpers.Square(compressedBitmap))
                    using (var rotated = ImageHelpers.RotateImage(bytes, squared))
                    {
                        result = BitmapHelpers.Round(
                            rotated,
                            IntegerHelpers.DpIntoPixels(2, context));

                        smallBitmapsCache.TryAdd(GetUriKey(uri), result);

                        // The result is cached before the cancellation check, so a cancelled call
                        // still leaves it for the next one.
                        return token.IsCancellationRequested ? null : result;
                    }
                    }, 
                token);
        }

        /// <summary>
        /// Same steps as the uri overload, but keyed by path, with bytes read from private file
        /// storage.
        /// </summary>
        public async Task<Bitmap> GetSmallSquareBitmapRounded(string path, Context context, CancellationToken token)
        {
            if (token.IsCancellationRequested)
                return null;

            if (smallBitmapsCache.TryGetValue(path, out var result))
                return result;

            ClearCacheIfNeed(clearSmallBitmapsCacheSync, ref smallBitmapsCache);

            return await Task.Factory.StartNew(
                () =>
                {
                    byte[] bytes = GetImageRawBytes(path);
                    using (var originalBitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length))
                    using(var compressedBitmap = BitmapHelpers.CompressByLargeEdge(originalBitmap, 300))
                    using (var squared = BitmapHelpers.Square(compressedBitmap))
                    using (var rotated = ImageHelpers.RotateImage(bytes, squared))
                    {
                        result = BitmapHelpers.Round(
                            rotated,
                            IntegerHelpers.DpIntoPixels(2, context));
                        
                        smallBitmapsCache.TryAdd(path, result);

                        return token.IsCancellationRequested ? null : result;
                    }
                    }, 
                token);
        }

        /// <summary>
        /// Rgb565 uses 2 bytes per pixel and no alpha instead of ARGB_8888's 4. A 4000×3000 photo
        /// therefore decodes to 24 MB rather than 48 MB before it is scaled down.
        /// </summary>
        private Task<Bitmap> DecodeByteArrayAsync(byte[] bytes)
        {
            return BitmapFactory.DecodeByteArrayAsync(
                bytes,
                0,
                bytes.Length,
                new BitmapFactory.Options { InPreferredConfig = Bitmap.Config.Rgb565 });
        }

        /// <summary>
        /// Takes the field by ref so the field itself is replaced. The bitmaps in the dropped
        /// dictionary are not disposed here.
        /// </summary>
        private void ClearCacheIfNeed<T1, T2>(object sync, ref ConcurrentDictionary<T1, T2> targetCache)
        {
            lock (sync)
            {
                if (targetCache.Length > maxSize)
                    targetCache = new ConcurrentDictionary<T1, T2>();
            }
        }

        /// <summary>
        /// Disposes the small and big bitmaps before replacing their dictionaries. Byte arrays are
        /// simply dropped, and fromInternetImagesCache is left as it is.
        /// </summary>
        public void Clear()
        {
            lock (disposeSync)
            {
                foreach (var value in smallBitmapsCache.Values)
                    value.Dispose();

                foreach (var bitmap in bigCompressedRoundedBitmapsCache.Values)
                    bitmap.Dispose();

                bigCompressedRoundedBitmapsCache = new ConcurrentDictionary<string, Bitmap>();

                smallBitmapsCache = new ConcurrentDictionary<string, Bitmap>();
                bytesCache = new ConcurrentDictionary<string, byte[]>();
            }
        }
    }
}
