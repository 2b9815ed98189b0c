namespace SyvoLio.Views
{
    /// <summary>
    /// A receipt tile of the claim form: what kind of tile it is and, once uploaded, the server's id for it.
    /// </summary>
    public class AttachmentData : Models.Attachment
    {
        public FileType Type { get; set; }
        public string ExternalId { get; set; }
    }

    /// <summary>
    /// Kinds of receipt tiles.
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// No values are set explicitly, so reordering these members changes their integer values.
        /// </summary>
        AttachmentIcon,
        TakePhoto,
        Camera,
        Pdf,
        Png,
        Jpg,
        Attachment
    }
}
