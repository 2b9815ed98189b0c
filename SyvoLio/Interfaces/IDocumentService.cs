/*
 * Declares three attachment sources: a camera photo, a gallery pick, or browsing files;
 * DocumentService implements it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyvoLio.Models;

namespace SyvoLio.Interfaces
{
    public interface IDocumentService
    {
        Task<Attachment> TakePhoto();

        Task<Attachment> PickFromGallery();

        Task<IEnumerable<Attachment>> BrowseFiles();
    }
}
