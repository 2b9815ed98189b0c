using System.ComponentModel;

namespace SyvoLio.Utility
{
    /// <summary>
    /// Ways to add an attachment; the description is the text of the choice in the action sheet.
    /// </summary>
    public enum AttachmentType
    {
        /// <summary>
        /// GetDescription returns this text; a member without the attribute would show its name.
        /// </summary>
        [Description("Take Photo")]
        TakePhoto,

        [Description("Pick from Gallery")]
        PickFromGallery,

        [Description("Browse from Files")]
        BrowseFromFiles
    }
}
