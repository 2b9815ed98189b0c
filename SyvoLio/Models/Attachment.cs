using System.ComponentModel;
using System.Runtime.CompilerServices;
using SyvoLio.Utility;
using Xamarin.Forms;

namespace SyvoLio.Models
{
    /// <summary>
    /// A file attached to a claim or documentation; its upload status is shown while it is on screen.
    /// </summary>
    public class Attachment : INotifyPropertyChanged
    {
        /// <summary>
        /// Whether attachment items show their remove button.
        /// </summary>
        public static bool IsCancelable { get; set; }

        public string Name { get; set; }
        /// <summary>
        /// These are not change-notified, so set them before the item is shown.
        /// </summary>
        public byte[] FileBytes { get; set; }
        public ImageSource IconSource { get; set; }

        /// <summary>
        /// Document id the API gave the uploaded file.
        /// </summary>
        public string Id { get; set; }

        private DocumentStatus status;
        public DocumentStatus Status
        {
            get { return status; }
            // Raises PropertyChanged on every set, even when the value is unchanged, so the shown
            // status always refreshes.
            set { status = value; OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters pass nothing.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
