// Stand-in for Plugin.Media (CrossMedia.Current): there is no camera or gallery; it hands back the picture file a
// caller set (copied into the app's temp folder like a fresh shot), or null when none is set (the user cancelled),
// and records what it was asked; with the permission refused it throws Essentials' PermissionException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int CompressionQuality { get; set; } = 100;

        public int? MaxWidthHeight { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile : IDisposable
    {
        private readonly Func<Stream> streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter, string albumPath = null)
        {
            Path = path;
            AlbumPath = albumPath;
            this.streamGetter = streamGetter;
        }

        public string Path { get; }

        public string AlbumPath { get; }

        public Stream GetStream()
        {
            return streamGetter();
        }

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        Task<bool> Initialize();

        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public class CrossMedia : IMedia
    {
        public static IMedia Current { get; set; } = new CrossMedia();

        // Whether the phone has a camera.
        public static bool CameraAvailable { get; set; } = true;

        // The picture file the camera takes / the user picks from the gallery; null means the user cancels.
        public static string PhotoToTake { get; set; }

        public static string PhotoToPick { get; set; }

        // Whether the user lets the app use the camera and the pictures; when not, asking for a photo throws PermissionException.
        public static bool PermissionGranted { get; set; } = true;

        // "TakePhotoAsync" / "PickPhotoAsync", in the order asked.
        public static List<string> Asked { get; } = new List<string>();

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public bool IsCameraAvailable => CameraAvailable;

        public bool IsTakePhotoSupported => CameraAvailable;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            Record(nameof(TakePhotoAsync));
            if (!PermissionGranted)
                throw new Xamarin.Essentials.PermissionException("Camera permission was denied");
            if (!IsCameraAvailable)
                throw new NotSupportedException();
            return Task.FromResult(Copy(PhotoToTake, options?.Directory, options?.Name));
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            Record(nameof(PickPhotoAsync));
            if (!PermissionGranted)
                throw new Xamarin.Essentials.PermissionException("Storage permission was denied");
            return Task.FromResult(Copy(PhotoToPick, null, null));
        }

        private static void Record(string what)
        {
            lock (Asked)
            {
                Asked.Add(what);
            }
        }

        private static MediaFile Copy(string source, string directory, string name)
        {
            if (source == null)
                return null;
            var folder = Path.Combine(Path.GetTempPath(), directory ?? string.Empty);
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name ?? Path.GetFileName(source));
            if (Path.GetFullPath(source) != Path.GetFullPath(path))
                File.Copy(source, path, true);
            return new MediaFile(path, () => File.OpenRead(path));
        }
    }
}
