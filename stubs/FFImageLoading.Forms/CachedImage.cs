// Stand-in for FFImageLoading (FFImageLoading.Forms), which no registry here serves.
// An Image that loads its address in the background, keeps the file in a disk cache for
// CacheDuration, shows the cached file, or ErrorPlaceholder when loading fails.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        public ImageSource ErrorPlaceholder { get; set; }

        public TimeSpan? CacheDuration { get; set; }

        /// <summary>
        /// DownsampleToViewSize is never read in this stub, unlike FFImageLoading, which then
        /// scales decoding to the view's size.
        /// </summary>
        public bool DownsampleToViewSize { get; set; }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName && Source is UriImageSource uriSource)
            {
                Load(uriSource.Uri);
            }
        }

        private async void Load(Uri uri)
        {
            try
            {
                string name = string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(uri.ToString())).Select(b => b.ToString("x2")));
                string file = Path.Combine(ImageService.CacheFolder, name + Path.GetExtension(uri.AbsolutePath));
                if (!File.Exists(file) || File.GetLastWriteTimeUtc(file) + (CacheDuration ?? TimeSpan.FromDays(30)) < DateTime.UtcNow)
                {
                    byte[] data = await Client.GetByteArrayAsync(uri);
                    Directory.CreateDirectory(ImageService.CacheFolder);
                    File.WriteAllBytes(file, data);
                }

                Source = ImageSource.FromFile(file);
                Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs());
            }
            catch (Exception)
            {
                Source = ErrorPlaceholder;
                Error?.Invoke(this, new CachedImageEvents.ErrorEventArgs());
            }
        }
    }

    public static class CachedImageEvents
    {
        /// <summary>
        /// These arguments carry nothing here, unlike FFImageLoading's, which give image
        /// information on success and the exception on error.
        /// </summary>
        public class SuccessEventArgs : EventArgs
        {
        }

        public class ErrorEventArgs : EventArgs
        {
        }
    }
}
