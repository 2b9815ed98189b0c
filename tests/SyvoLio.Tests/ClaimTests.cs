/*
 * Drives claim filing end to end through the File a claim tab. LogIn clears the shared static
 * state and queued picks from earlier tests, then waits until providers are loaded. OpenForm
 * selects the tab and closes the notice it opens, Fill sets each named control to a valid value or
 * one chosen bad value, and Next taps the form's button. Messages turns the visible validation
 * labels into one comparable string, and ReviewAndSubmit goes on to the review page and submits.
 * Outcomes are checked against Page.Dialogs, the popup stack and the server's /stub/state lists,
 * so the calls must run in that order: OpenForm, Fill, then Next or ReviewAndSubmit.
 */
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using Plugin.FilePicker;
using Plugin.Media;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Prism.Services.Dialogs;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SyvoLio.Utility;
using SyvoLio.ViewModels;
using SyvoLio.ViewModels.Popup;
using SyvoLio.Views;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xunit;

namespace SyvoLio.Tests
{
    public class ClaimTests
    {
        /// <summary>
        /// Clears the plan chosen for submission, the queued photo and file picks and any open
        /// dialogs, all static, so an earlier test's state cannot leak into this one.
        /// </summary>
        static TabbarPage LogIn(string user = "jordan", string password = "Jordan#2026")
        {
            ExtensionUtility.planNametoSubmit = null;
            CrossMedia.PhotoToTake = CrossMedia.PhotoToPick = CrossFilePicker.FileToPick = null;
            DialogService.OpenDialogs.Clear();
            var tabs = (TabbarPage)((NavigationPage)Harness.LogIn(user, password).Detail).CurrentPage;
            var vm = (TabbarPageViewModel)tabs.BindingContext;
            // Fill taps the first provider row, so the wait is on the provider list being loaded
            // as well as on the loading indicator ending.
            Assert.True(Harness.WaitUntil(() => vm.ProviderItemSource != null && !Acr.UserDialogs.UserDialogs.IsLoading, 20));
            return tabs;
        }

        /// <summary>
        /// The claim tab is a NavigationPage whose ContentPage holds a StackLayout with the form as
        /// its first child; a change to that layout breaks these casts.
        /// </summary>
        static FileClaimPage Form(TabbarPage tabs) => (FileClaimPage)((StackLayout)((ContentPage)((NavigationPage)tabs.Children[1]).CurrentPage).Content).Children[0];

        // Logs in, opens the File a claim tab and closes the notice it shows ("title|message").
        static (TabbarPage tabs, FileClaimPage form, TabbarPageViewModel vm, string notice) OpenForm(string user = "jordan", string password = "Jordan#2026")
        {
            var tabs = LogIn(user, password);
            tabs.CurrentPage = tabs.Children[1];
            // Tuple elements are evaluated left to right, so CloseNotice runs after the tab switch
            // that opens the notice.
            return (tabs, Form(tabs), (TabbarPageViewModel)tabs.BindingContext, CloseNotice());
        }

        static string CloseNotice()
        {
            Assert.True(Harness.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count > 0), "no notice");
            // The top popup's view model supplies the title and message before CloseCommand
            // dismisses it; the wait for an empty stack makes sure no popup remains for later
            // steps.
            var notice = (RGPopupPageViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
            notice.CloseCommand.Execute();
            Assert.True(Harness.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0));
            // An empty message still leaves the separator, giving "Submit a Claim|" in the first
            // test.
            return notice.Title + "|" + notice.Message;
        }

        /// <summary>
        /// Fires the view's first gesture recognizer; this throws if the view has none or the first
        /// is not a tap.
        /// </summary>
        static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);

        static string File(string name, byte[] bytes)
        {
            // Writes into the run's folder, replacing any file of the same name from an earlier
            // test.
            var path = Path.Combine(Harness.Folder, name);
            System.IO.File.WriteAllBytes(path, bytes);
            return path;
        }

        // A JPEG or PNG of size x size pixels of noise (it hardly compresses).
        static string Picture(string name, int size)
        {
            using var bitmap = new SKBitmap(new SKImageInfo(size, size, SKColorType.Rgba8888, SKAlphaType.Opaque));
            // Four bytes per RGBA pixel, so a 64 by 64 picture takes 16384 bytes of noise.
            var noise = new byte[size * size * 4];
            // Seeding with the size gives the same pixels for the same size on every run; noise at
            // quality 100 keeps the encoded file large.
            new Random(size).NextBytes(noise);
            Marshal.Copy(noise, 0, bitmap.GetPixels(), noise.Length);
            // The extension alone picks PNG or JPEG.
            return File(name, bitmap.Encode(name.EndsWith(".png") ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 100).ToArray());
        }

        // Adds an attachment as chosen in the Add attachment sheet.
        static void Attach(FileClaimPage form, string choice)
        {
            var list = ((TabbarPageViewModel)form.BindingContext).AttachmentList;
            var count = list.Count;
            // The answer is queued before the tap so the action sheet the tap opens takes it.
            Page.ActionSheetAnswers.Enqueue(choice);
            Tap(form.FindByName<View>("pancake_Attachment"));
            // Stops once the list grows or the newest dialog is no longer the sheet, such as a
            // permission alert; a timeout is not asserted here.
            Harness.WaitUntil(() => list.Count > count || Page.Dialogs.Last().Kind != "ActionSheet", 5);
        }

        static List<string> Attachments(FileClaimPage form) => form.FindByName<CollectionView>("attachmentCollectionView").TemplatedItems
            .Select(a => a.FindByName<Label>("lblFileName").Text).ToList();

        // Types the text into the box a character at a time, after what it shows.
        static void Type(Entry entry, string text)
        {
            // Focusing first and then appending one character at a time raises a text change per
            // keystroke, so "12.50" typed here ends up shown as "$12.50".
            entry.Focus();
            foreach (var character in text)
                entry.Text += character;
        }

        // Fills a valid claim (first plan, Dental, Pay me, $12.50, the first provider matching "lake", today, a PDF receipt), but `field` gets `value`.
        static void Fill(FileClaimPage form, string field = null, string value = null)
        {
            // Only the field under test gets the given value; for Fill(form, "amount", "0") the
            // amount box gets "0" and every other control its default.
            string V(string name, string otherwise) => name == field ? value : otherwise;
            // Pickers take index strings, and "-1" leaves the picker with nothing selected.
            form.FindByName<Picker>("planPicker").SelectedIndex = int.Parse(V("plan", "0"));
            form.FindByName<Picker>("expensePicker").SelectedIndex = int.Parse(V("expense", "1"));
            form.FindByName<Picker>("paymentPicker").SelectedIndex = int.Parse(V("payment", "0"));
            Type(form.FindByName<Entry>("amountEntry"), V("amount", "12.50"));
            // Leaving the box is what lets the form take and format the typed amount.
            form.FindByName<Entry>("amountEntry").Unfocus();
            Type(form.FindByName<Entry>("providerEntry"), V("provider", "lake"));
            // When the provider is under test, no row is tapped, so only the typed text remains.
            if (field != "provider")
                form.FindByName<ListView>("providerListView").NotifyRowTapped(0);
            form.FindByName<Entry>("providerEntry").Unfocus();
            // The dates value is days ago for start and end; "0,1" puts the start at today and the
            // end at yesterday, so the end comes before the start.
            var daysAgo = V("dates", "0,0").Split(',').Select(int.Parse).ToList();
            form.FindByName<DatePicker>("fromDate").Date = DateTime.Today.AddDays(-daysAgo[0]);
            form.FindByName<DatePicker>("toDate").Date = DateTime.Today.AddDays(-daysAgo[1]);
            // The PDF is always queued, but for "receipt" it is never attached, leaving the form
            // without an attachment.
            CrossFilePicker.FileToPick = File("receipt.pdf", "%PDF-1.4 receipt"u8.ToArray());
            if (field != "receipt")
                Attach(form, "Browse from Files");
        }

        /// <summary>
        /// The button Next taps is the second child of the form's Grid.
        /// </summary>
        static void Next(FileClaimPage form) => Tap((View)((Grid)form.Content).Children[1]);

        /// <summary>
        /// Each entry names a rule, the label that shows its message and the frame that must turn
        /// red; coverage uses frm_planYear only as the visibility marker and reads its text from
        /// dateValidationMsg, and attachment has no frame, so its PancakeView border is checked
        /// instead.
        /// </summary>
        static readonly (string Rule, string Label, string Frame)[] Rules =
        {
            ("plan", "lbl_AccountValidation", "frm_Plans"), ("expense", "lbl_ClaimValidation", "frm_claim"), ("amount", "lbl_AmountValidation", "frm_Amount"),
            ("dates", "lbl_DateValidation", "frm_toDate"), ("coverage", "frm_planYear", "frm_fromDate"), ("provider", "lbl_ProviderValidation", "frm_Provider"),
            ("payment", "lbl_PaymentValidation", "frm_payment"), ("attachment", "lbl_AttachmentValidation", null)
        };

        // The form's messages, "rule" for "This field is required." else "rule=text", each marked when its field's frame is not red.
        static string Messages(FileClaimPage form) => string.Join("|", Rules.Where(r => form.FindByName<View>(r.Label).IsVisible).Select(r =>
            (r.Rule + "=" + form.FindByName<Label>(r.Rule == "coverage" ? "dateValidationMsg" : r.Label).Text).Replace("=This field is required.", "")
            + ((r.Frame == null ? form.FindByName<PancakeView>("pancake_Attachment").Border.Color : form.FindByName<Frame>(r.Frame).BorderColor) == Color.Red ? "" : "(not red)")));

        /// <summary>
        /// Collects every element of type T depth-first over LogicalChildren, each parent before
        /// its children.
        /// </summary>
        static List<T> All<T>(Element e) => (e is T t ? new List<T> { t } : new List<T>()).Concat(e.LogicalChildren.SelectMany(All<T>)).ToList();

        /// <summary>
        /// Reads one list from the server's current state, with a new HttpClient on each call.
        /// </summary>
        static JsonArray Posted(string what) => JsonNode.Parse(new HttpClient().GetStringAsync(Harness.ServerAddress + "/stub/state").Result)[what].AsArray();

        // Goes from the form to the claim review and submits, first without and then with the terms accepted; returns the review's texts.
        static List<string> ReviewAndSubmit(FileClaimPage form)
        {
            Next(form);
            // Waiting for the review's AttachmentList shows the review page loaded; on timeout the
            // form's messages explain why Next stayed on the form.
            Assert.True(Harness.WaitUntil(() => (Harness.Shown.BindingContext as ClaimReviewPageViewModel)?.AttachmentList != null), Messages(form));
            var review = Harness.Shown;
            // Single throws unless the review holds exactly one Submit button.
            var submit = All<Button>(review).Single(b => b.Text == "Submit");
            submit.SendClicked();
            // The first submit, without the box checked, must raise the terms alert.
            Assert.True(Harness.WaitUntil(() => Page.Dialogs.Last().Message == "Please accept the terms and conditions."));
            All<CheckBox>(review).Single().IsChecked = true;
            submit.SendClicked();
            // The labels are read right after the second submit, before the page is left.
            return All<Label>(review).Select(l => l.Text).ToList();
        }

        [Fact]
        public void FormFillsPlanChoicesFiltersProvidersAndOpensMileageDialog()
        {
            var (_, form, _, notice) = OpenForm();

            Assert.Equal("Submit a Claim|", notice);
            var plans = form.FindByName<Picker>("planPicker");
            var paymentRow = (View)form.FindByName<Frame>("frm_payment").Parent;
            Assert.Equal(new[] { "Health Care FSA 2026", "Dependent Care FSA 2026" }, plans.Items);
            // The payment row stays hidden until a plan is chosen.
            Assert.False(paymentRow.IsVisible);
            plans.SelectedIndex = 0;
            Assert.Equal(new[] { "Medical", "Dental", "Vision", "Prescription", "Medical Mileage" }, form.FindByName<Picker>("expensePicker").Items);
            Assert.Equal(new[] { "Pay me", "Pay my provider" }, form.FindByName<Picker>("paymentPicker").Items);
            Assert.True(paymentRow.IsVisible);
            Assert.Equal("Expense Type", form.FindByName<Label>("claimLbl").Text);

            var providers = form.FindByName<ListView>("providerListView");
            // "AR" matches Pharmacy, Clear and Daycare though none has those capitals, so the list
            // filters by substring ignoring case.
            Type(form.FindByName<Entry>("providerEntry"), "AR");
            Assert.Equal(new[] { "Lakeside Pharmacy", "Clear View Optical", "Little Oaks Daycare" }, providers.TemplatedItems.Select(c => All<Label>(((ViewCell)c).View).Single().Text));
            // Tapping a row fills the entry with its name and hides the list.
            providers.NotifyRowTapped(1);
            Assert.Equal("Clear View Optical", form.FindByName<Entry>("providerEntry").Text);
            Assert.False(providers.IsVisible);

            // Index 4 is Medical Mileage, which opens the mileage dialog.
            form.FindByName<Picker>("expensePicker").SelectedIndex = 4;
            var mileage = (DialoguePageViewModel)DialogService.OpenDialogs.Single().BindingContext;
            Assert.True(mileage.IsMileageVisible);
            mileage.OkCommand.Execute();
            Assert.True(Harness.WaitUntil(() => DialogService.OpenDialogs.Count == 0));
        }

        [Fact]
        public void PlanForDependentsListsThemAndShowsItsUncoveredCareNotice()
        {
            var tabs = LogIn();
            var vm = (TabbarPageViewModel)tabs.BindingContext;
            vm.CallAllApi("Brightside Health").Wait();
            // Opening this plan's details and submitting from there selects it on the claim form.
            vm.NavigateToHomeDetailsPage(vm.HomeItemsSource.Single(p => p.planName == "Health Reimbursement Arrangement 2026")).Wait();
            Assert.True(Harness.WaitUntil(() => Harness.Shown.BindingContext is AccountDetailPageViewModel && PopupNavigation.Instance.PopupStack.Count == 0));
            ((AccountDetailPageViewModel)Harness.Shown.BindingContext).SubmitClaimCommand.Execute();

            Assert.StartsWith("Medical care not covered by your plan|This HRA pays deductible and coinsurance", CloseNotice());
            var form = Form(tabs);
            Assert.Same(tabs.Children[1], tabs.CurrentPage);
            Assert.Equal("Health Reimbursement Arrangement 2026", form.FindByName<Picker>("planPicker").Items[form.FindByName<Picker>("planPicker").SelectedIndex]);
            Assert.Equal("Claim For", form.FindByName<Label>("claimLbl").Text);
            // For this plan the expense picker lists the people the claim can be for, and the
            // payment row stays hidden.
            Assert.Equal(new[] { "Sam Rivera", "Alex Rivera" }, form.FindByName<Picker>("expensePicker").Items);
            Assert.False(((View)form.FindByName<Frame>("frm_payment").Parent).IsVisible);
        }

        [Fact]
        public void ClaimTabWithoutPlanForClaimsShowsNoClaimsNotice()
        {
            var (tabs, _, _, notice) = OpenForm("riley", "Riley#2026");

            Assert.Equal("Submit a Claim|No claims available.", notice);
            // A user with no plan for claims gets the notice and an invisible claim tab.
            Assert.False(tabs.CurrentPage.IsVisible);
        }

        [Theory]
        [InlineData("plan", "-1", "plan|expense|coverage=This plan does not accept claims.")]
        [InlineData("expense", "-1", "expense")]
        [InlineData("amount", "", "amount")]
        [InlineData("amount", "0", "amount=Please enter a value greater than or equal to $.01")]
        [InlineData("amount", "1000000.01", "amount=Please enter a value less than or equal to $1,000,000")]
        [InlineData("provider", "", "provider")]
        [InlineData("payment", "-1", "payment")]
        [InlineData("dates", "0,1", "dates=Please select a valid date.|coverage=The end date must not be before the start date.")]
        [InlineData("dates", "365,365", "coverage=The dates of service must be within the plan year (01/01/2026 - 12/31/2026).")]
        [InlineData("receipt", "", "attachment=Please add at least one attachment.")]
        public void NextShowsEachRuleMessageWithRedFrameAndStaysOnForm(string field, string value, string messages)
        {
            // Each case fills a valid form but for one field; a missing plan also reports expense
            // and coverage, since both depend on the plan.
            var (_, form, _, _) = OpenForm();
            Fill(form, field, value);

            Next(form);

            Assert.True(Harness.WaitUntil(() => Messages(form) == messages), Messages(form));
            // Waits half a second and checks again so messages that change after first showing
            // fail the test.
            Thread.Sleep(500);
            Assert.Equal(messages, Messages(form));
            // The form is still shown, not the review page.
            Assert.IsType<ContentPage>(Harness.Shown);
        }

        [Fact]
        public void AttachmentsFromCameraGalleryAndFilesArePreviewedAndDeleted()
        {
            var (_, form, _, _) = OpenForm();
            CrossMedia.PhotoToTake = Picture("shot.jpg", 64);
            CrossMedia.PhotoToPick = Picture("gallery.png", 64);
            CrossFilePicker.FileToPick = File("bill.pdf", "%PDF-1.4 bill"u8.ToArray());

            Attach(form, "Take Photo");
            Attach(form, "Pick from Gallery");
            Attach(form, "Browse from Files");

            Assert.Equal(new[] { "Take Photo", "Pick from Gallery", "Browse from Files" }, Page.Dialogs.Last().Buttons);
            // The camera photo is renamed Receipt_ with eight digits, an underscore and six
            // digits, while picked files keep their names.
            Assert.Matches(@"^Receipt_\d{8}_\d{6}\.jpg$", Attachments(form)[0]);
            Assert.Equal(new[] { "gallery.png", "bill.pdf" }, Attachments(form).Skip(1));
            var items = form.FindByName<CollectionView>("attachmentCollectionView").TemplatedItems.Cast<ContentView>().ToList();
            // Tapping the first cell of an item's Grid opens that file with a content type that
            // matches its extension.
            Tap((View)((Grid)items[1].Content).Children[0]);
            Assert.True(Harness.WaitUntil(() => CrossXamarinFormsSaveOpenPDFPackage.Opened.LastOrDefault().FilePath?.EndsWith("gallery.png") == true));
            Assert.Equal("image/png", CrossXamarinFormsSaveOpenPDFPackage.Opened.Last().ContentType);
            // Removing the first item leaves the other two in order.
            items[0].FindByName<ImageButton>("btnCancel").SendClicked();
            Assert.Equal(new[] { "gallery.png", "bill.pdf" }, Attachments(form));
        }

        [Fact]
        public void PhotoWithoutPermissionShowsAccessRequiredAlert()
        {
            var (_, form, vm, _) = OpenForm();
            // The permission is static and shared, so finally grants it again for later tests.
            CrossMedia.PermissionGranted = false;
            try
            {
                Attach(form, "Take Photo");
                Assert.True(Harness.WaitUntil(() => Page.Dialogs.Last().Kind != "ActionSheet"));
            }
            finally
            {
                CrossMedia.PermissionGranted = true;
            }

            Assert.Equal(("Access Required", "Camera permission was denied, please provide the permission in the device settings."), (Page.Dialogs.Last().Title, Page.Dialogs.Last().Message));
            Assert.Empty(vm.AttachmentList);
        }

        [Theory]
        [InlineData(1400, true)]
        [InlineData(300, false)]
        public void PhotoAboveSizeLimitIsScaledUnderIt(int size, bool resized)
        {
            var (_, form, vm, _) = OpenForm();
            var photo = System.IO.File.ReadAllBytes(CrossMedia.PhotoToTake = Picture("shot.jpg", size));
            // The 1400 noise picture is over MAX_IMAGE_SIZE and the 300 one is not, as each case
            // expects.
            Assert.Equal(resized, photo.Length > Constants.MAX_IMAGE_SIZE);

            Attach(form, "Take Photo");

            var kept = vm.AttachmentList.Single().FileBytes;
            using var bitmap = SKBitmap.Decode(kept);
            Assert.True(kept.Length <= Constants.MAX_IMAGE_SIZE);
            // A resized photo comes back narrower and with other bytes; a small one is kept byte
            // for byte.
            Assert.Equal(resized, bitmap.Width < size);
            Assert.Equal(resized, !kept.SequenceEqual(photo));
        }

        [Fact]
        public void ResizeThatNeverGetsUnderTheLimitKeepsItsSmallestScale()
        {
            var photo = System.IO.File.ReadAllBytes(Picture("noise.jpg", 300));

            // Noise never shrinks to 1000 bytes, so the resizer stops at its smallest scale and
            // returns that.
            var kept = new SyvoLio.Droid.PlatformServices.ImageResizer().ResizeImage(photo, 1000);

            using var bitmap = SKBitmap.Decode(kept);
            // That smallest scale leaves the width between 1 and a third of the original, so at
            // most 100 of the 300 pixels.
            Assert.InRange(bitmap.Width, 1, 300 / 3);
        }

        [Fact]
        public void ClaimIsReviewedSubmittedWithItsReceiptAndListedInTransactions()
        {
            var (tabs, form, _, _) = OpenForm();
            Assert.Equal("", form.FindByName<Entry>("amountEntry").Text);
            Next(form);
            // With nothing filled, every rule fails except dates, since both date pickers start on
            // today.
            Assert.True(Harness.WaitUntil(() => Messages(form) == "plan|expense|amount|coverage=This plan does not accept claims.|provider|attachment=Please add at least one attachment."), Messages(form));
            Fill(form);
            Assert.Equal("$12.50", form.FindByName<Entry>("amountEntry").Text);
            // The count taken before submitting lets Skip find the one new claim afterwards.
            var claims = Posted("claims").Count;

            // on a phone set to write dates with dashes, the coverage check still sends MM/dd/yyyy
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // The clone can be changed without touching the shared culture object, and the dash
            // separator shows the sent date does not follow the culture.
            System.Globalization.CultureInfo.CurrentCulture = (System.Globalization.CultureInfo)culture.Clone();
            System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator = "-";
            List<string> review;
            try
            {
                review = ReviewAndSubmit(form);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }

            Assert.Subset(review.ToHashSet(), new HashSet<string> { "Review your claim details", "Health Care FSA 2026", "Dental", "Lakeside Pharmacy", "$12.50", "Pay me",
                DateTime.Today.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) });
            Assert.Equal("Confirmation|Your claim has been submitted successfully.", CloseNotice());
            var claim = Posted("claims").Skip(claims).Single();
            var line = claim["claim"];
            // The amount, provider and the payment, coverage and expense-type IDs of the posted
            // line must match the filled form.
            Assert.Equal((12.5, "Lakeside Pharmacy", "PO-1", "CV-10001-HCFSA", "ET-2"), ((double)line["amount"], (string)line["provider"],
                (string)line["paymentOrderID"], (string)line["coverageGroupID"], (string)line["fsaExpenseTypeID"]));
            // The claim must carry exactly one document, the uploaded receipt.pdf.
            var document = (string)claim["userDocumentIDs"].AsArray().Single();
            Assert.Equal("receipt.pdf", (string)Posted("uploads").Single(u => (string)u["documentId"] == document)["fileName"]);
            // After the confirmation closes, the app returns to the home tab.
            Assert.True(Harness.WaitUntil(() => tabs.CurrentPage == tabs.Children[0] && Harness.Shown is ContentPage));

            tabs.CurrentPage = tabs.Children[2];
            // The transactions tab must list the new claim as Pending with its provider.
            Assert.True(Harness.WaitUntil(() => ((TabbarPageViewModel)tabs.BindingContext).TransactionItemsSource.Any(
                t => t.claimFormId == (string)claim["claimFormId"] && t.status == "Pending" && t.provider == "Lakeside Pharmacy")));
        }

        [Fact]
        public void RefusedSubmitShowsServerErrorAndFilesNoClaim()
        {
            var (_, form, _, _) = OpenForm();
            Fill(form);
            // The user wipes the amount down to "$" and taps Next without leaving the box: the form checks the amount it last left.
            form.FindByName<Entry>("amountEntry").Focus();
            // Setting Text while focused, without Unfocus, leaves the form with the amount it last
            // took, and the review shows $0.00.
            form.FindByName<Entry>("amountEntry").Text = "$";
            var claims = Posted("claims").Count;

            Assert.Contains("$0.00", ReviewAndSubmit(form));
            // The server refuses the zero amount, and the app shows its message in an Alert
            // dialog.
            Assert.True(Harness.WaitUntil(() => Page.Dialogs.Last().Message == "The amount must be greater than zero.", 20));
            Assert.Equal("Alert", Page.Dialogs.Last().Title);
            // No confirmation popup opens, and the server's claim list does not grow.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Equal(claims, Posted("claims").Count);
        }
    }
}
