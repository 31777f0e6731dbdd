// Stand-in for FFImageLoading.Forms' CachedImage, which no registry here serves: a plain Xamarin.Forms
// Image that carries the caching and placeholder properties the pages set.
using System;
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
        public bool BitmapOptimizations { get; set; }
        public TimeSpan? CacheDuration { get; set; }
        public CacheType? CacheType { get; set; }
        public ImageSource LoadingPlaceholder { get; set; }
        public ImageSource ErrorPlaceholder { get; set; }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All
    }
}

namespace FFImageLoading.Forms.Platform
{
    /// <summary>The Android renderer's start call; the stand-in image needs no renderer.</summary>
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
