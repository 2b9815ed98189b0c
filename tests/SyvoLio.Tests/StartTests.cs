/*
 * Checks what app start does: the launcher ends on MainActivity showing the login page, and a
 * later start deletes receipt image and PDF files from the temp folder, its subfolders and the
 * documents folder, while other files stay.
 */
using SyvoLio.Views;
using Xunit;

namespace SyvoLio.Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherStartsSplashThenMainActivityAndShowsLoginPage()
        {
            var activity = Harness.Start();

            Assert.IsType<SyvoLio.Droid.MainActivity>(activity);
            Assert.IsType<LoginPage>(Harness.Shown);
        }

        [Fact]
        public void StartRemovesOnlyStaleReceiptFilesFromTempAndDocuments()
        {
            Harness.Start();
            // The app's own temp and documents folders, as Android gives them to it.
            var temp = Path.GetTempPath();
            var nested = Directory.CreateDirectory(Path.Combine(temp, "receipts")).FullName;
            var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            // "a.JPG" checks that extensions match regardless of case, and the nested path checks
            // that subfolders are searched.
            var receipts = new[] { Path.Combine(temp, "a.JPG"), Path.Combine(nested, "b.pdf"), Path.Combine(temp, "c.tiff"), Path.Combine(documents, "d.png") };
            var others = new[] { Path.Combine(temp, "notes.txt"), Path.Combine(nested, "data.json") };
            foreach (var file in receipts.Concat(others))
                File.WriteAllText(file, "x");

            // The files exist only after the first start, so this second start is the one that
            // must remove them.
            Harness.Start();

            // Removal can finish after Start returns, so the test polls.
            Assert.True(Harness.WaitUntil(() => receipts.All(f => !File.Exists(f))));
            Assert.All(others, f => Assert.True(File.Exists(f)));
        }
    }
}
