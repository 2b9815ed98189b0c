/*
 * Turns a camera photo, a gallery pick or a browsed file into an Attachment. Each source reads the
 * file into bytes and hands them to CreateAttachment, which shrinks images larger than
 * Constants.MAX_IMAGE_SIZE through the platform IResizer and picks the icon. TakePhoto and
 * PickFromGallery return null when the device cannot do it or nothing was chosen; BrowseFiles
 * returns an empty list instead of null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SyvoLio.Interfaces;
using SyvoLio.Models;
using SyvoLio.Utility;
using Xamarin.Forms;

namespace SyvoLio.Services
{
    /// <summary>
    /// Adds attachments from the camera, the gallery or the files on the phone.
    /// </summary>
    public class DocumentService : IDocumentService
    {
        /// <summary>
        /// Receipt and document types a user may browse for.
        /// </summary>
        static readonly string[] AllowedFileTypes = { "application/pdf", "image/jpeg", "image/png", "image/gif", "image/tiff" };

        public async Task<Attachment> TakePhoto()
        {
            // Initialize is awaited before the capability flags are read.
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                return null;

            // SaveToAlbum false keeps the receipt photo out of the user's photo album; the name
            // uses the local time to the second.
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "Receipts",
                Name = $"Receipt_{DateTime.Now:yyyyMMdd_HHmmss}.jpg",
                SaveToAlbum = false
            });
            return ToAttachment(file);
        }

        public async Task<Attachment> PickFromGallery()
        {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsPickPhotoSupported)
                return null;

            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions());
            return ToAttachment(file);
        }

        public async Task<IEnumerable<Attachment>> BrowseFiles()
        {
            var attachments = new List<Attachment>();
            // The picker offers only AllowedFileTypes; a null result counts as no choice and
            // leaves the list empty.
            var file = await CrossFilePicker.Current.PickFile(AllowedFileTypes);
            if (file != null)
                attachments.Add(CreateAttachment(file.FileName, file.FilePath, file.DataArray));
            return attachments;
        }

        /// <summary>
        /// A null file (cancelled capture or pick) gives a null attachment; otherwise the whole
        /// stream is copied into memory and both streams are disposed.
        /// </summary>
        static Attachment ToAttachment(MediaFile file)
        {
            if (file == null)
                return null;

            using (var stream = file.GetStream())
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                // The bare file name becomes the attachment name, while the full path is kept for
                // the image icon.
                return CreateAttachment(Path.GetFileName(file.Path), file.Path, memoryStream.ToArray());
            }
        }

        static Attachment CreateAttachment(string name, string path, byte[] bytes)
        {
            // The image check goes by the MIME type of the file name, so non-image files are never
            // resized.
            var isImage = MimeTypes.GetMimeType(name).StartsWith("image/", StringComparison.OrdinalIgnoreCase);
            if (isImage && bytes.Length > Constants.MAX_IMAGE_SIZE)
            {
                var resizer = DependencyService.Get<IResizer>();
                // With no IResizer registered, the oversized image keeps its original bytes.
                if (resizer != null)
                    bytes = resizer.ResizeImage(bytes, Constants.MAX_IMAGE_SIZE);
            }

            return new Attachment
            {
                Name = name,
                FileBytes = bytes,
                IconSource = isImage ? ImageSource.FromFile(path) : ImageSource.FromFile("pdf_icon"),
                Status = DocumentStatus.None
            };
        }
    }
}
