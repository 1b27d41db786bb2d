// Stand-in for FFImageLoading's ImageService, which no registry here serves: empties the disk
// cache that CachedImage fills.
using System;
using System.IO;
using System.Threading.Tasks;
using FFImageLoading.Cache;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        internal static string CacheFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ImageCache");

        /// <summary>
        /// Ignores cacheType and deletes the folder; FFImageLoading clears memory, disk or both as
        /// asked.
        /// </summary>
        public Task InvalidateCacheAsync(CacheType cacheType)
        {
            if (Directory.Exists(CacheFolder))
            {
                Directory.Delete(CacheFolder, true);
            }

            return Task.CompletedTask;
        }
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
