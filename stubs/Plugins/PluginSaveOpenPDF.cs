// Stand-in for Plugin.XamarinFormsSaveOpenPDFPackage (CrossXamarinFormsSaveOpenPDFPackage.Current.SaveAndView): the
// file is written into the temp folder like the real package does; no viewer opens, what would be shown is recorded.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.XamarinFormsSaveOpenPDFPackage
{
    public enum PDFOpenContext
    {
        InApp,
        ChooseApp
    }

    public interface ISaveAndOpenPDF
    {
        Task SaveAndView(string fileName, string contentType, MemoryStream stream, PDFOpenContext context = PDFOpenContext.InApp);
    }

    public class CrossXamarinFormsSaveOpenPDFPackage : ISaveAndOpenPDF
    {
        public static ISaveAndOpenPDF Current { get; set; } = new CrossXamarinFormsSaveOpenPDFPackage();

        // Each file handed to a viewer, in order.
        public static List<(string FilePath, string ContentType, PDFOpenContext Context)> Opened { get; } = new List<(string, string, PDFOpenContext)>();

        public async Task SaveAndView(string fileName, string contentType, MemoryStream stream, PDFOpenContext context = PDFOpenContext.InApp)
        {
            var path = Path.Combine(Path.GetTempPath(), fileName);
            await File.WriteAllBytesAsync(path, stream.ToArray());
            lock (Opened)
            {
                Opened.Add((path, contentType, context));
            }
        }
    }
}
