/*
 * Builds the claim review page in code: a header with back button and title, a scrollable card
 * with claim details, a hidden submitted-document section and a three-column attachment grid, then
 * a footer with terms and submit. Labels, visibility and commands bind by path to the autowired
 * view model.
 */
using SyvoLio.Resources;
using Prism.Mvvm;
using Xamarin.Forms;

namespace SyvoLio.Views
{
	public partial class ClaimReviewPage : ContentPage
	{
		/// <summary>
		/// The footer shares the body grid's single cell with the scroll view and sits at the
		/// bottom through End alignment, so the card's 45-unit bottom margin leaves room beneath
		/// it.
		/// </summary>
		private void InitializeComponent()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			ViewModelLocator.SetAutowireViewModel(this, true);
			BackgroundColor = StaticResource<Color>("AppBackgroundColor");

			mainstack = new StackLayout { Spacing = 0 };
			var bodyGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
			var scrollView = new ScrollView();
			mainGrid = new Grid { RowDefinitions = AutoRows() };
			var cardGrid = new Grid
			{
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 0, 0, 45)
			};
			Grid.SetRow(cardGrid, 1);
			var pancakeView = new Xamarin.Forms.PancakeView.PancakeView
			{
				CornerRadius = new CornerRadius(5),
				BackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness(20, 10)
			};
			var contentStack = new StackLayout { Padding = new Thickness(20), Spacing = 20 };

			// Header
			var backButton = new ImageButton
			{
				BackgroundColor = Color.Transparent,
				Padding = new Thickness(5),
				Source = "white_back",
				WidthRequest = 25,
				HeightRequest = 33,
				Margin = new Thickness(10, 0, 0, 0),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start
			};
			backButton.SetBinding(ImageButton.CommandProperty, "BackCommand");

			labelPageTitle = new Label
			{
				Margin = new Thickness(5, 10),
				FontFamily = StaticResource<string>("Bold"),
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.White,
				FontSize = 16
			};

			var headerGrid = new Grid
			{
				HeightRequest = 60,
				BackgroundColor = Color.FromHex("#7FB339")
			};
			headerGrid.Children.Add(backButton);
			headerGrid.Children.Add(labelPageTitle);
			mainstack.Children.Add(headerGrid);

			labelHeaderTitle = new Label
			{
				Style = StaticResource<Style>("MediumFontStyle"),
				FontSize = 16,
				Margin = new Thickness(20, 20, 20, 10)
			};
			mainGrid.Children.Add(labelHeaderTitle);

			// Claim view
			stackLayoutClaimView = new StackLayout
			{
				Spacing = 20,
				Margin = new Thickness(10, 0, 10, 0)
			};

			var planStack = new StackLayout();
			planStack.Children.Add(CaptionLabel(AppResources.Plan));
			planStack.Children.Add(ValueLabel("SelectedAccount"));
			stackLayoutClaimView.Children.Add(planStack);

			var claimDatesGrid = new Grid { ColumnDefinitions = StarColumns(), RowDefinitions = AutoRows(), RowSpacing = 7 };
			claimDatesGrid.Children.Add(CaptionLabel(AppResources.Start_Date, 0, 0));
			claimDatesGrid.Children.Add(ValueLabel("ClaimDetails.incurStartDateString", 0, 1));
			claimDatesGrid.Children.Add(CaptionLabel(AppResources.End_Date, 1, 0));
			claimDatesGrid.Children.Add(ValueLabel("ClaimDetails.incurEndDateString", 1, 1));
			stackLayoutClaimView.Children.Add(claimDatesGrid);

			var expenseGrid = new Grid { ColumnDefinitions = StarColumns(), RowSpacing = 7, RowDefinitions = AutoRows() };
			var expenseLabel = new Label { Style = StaticResource<Style>("TransLabelFontStyle") };
			expenseLabel.SetBinding(Label.TextProperty, "ExpenseClaimLabel");
			expenseGrid.Children.Add(expenseLabel);
			expenseGrid.Children.Add(ValueLabel("SelectedExpense", 0, 1));
			labelProvider = CaptionLabel(AppResources.Provider, 1, 0);
			expenseGrid.Children.Add(labelProvider);
			labelProviderVal = ValueLabel("ClaimDetails.provider", 1, 1);
			expenseGrid.Children.Add(labelProviderVal);
			stackLayoutClaimView.Children.Add(expenseGrid);

			var amountGrid = new Grid { ColumnDefinitions = StarColumns(), RowDefinitions = AutoRows(), RowSpacing = 7 };
			amountGrid.Children.Add(CaptionLabel(AppResources.Amount));
			amountGrid.Children.Add(ValueLabel("ClaimDetails.amount", 0, 1, "${0:N}"));

			var paymentStack = new StackLayout
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				Orientation = StackOrientation.Vertical,
				Spacing = 5
			};
			paymentStack.SetBinding(IsVisibleProperty, "IsPaymentVisible");
			Grid.SetColumn(paymentStack, 1);
			Grid.SetRow(paymentStack, 0);
			Grid.SetRowSpan(paymentStack, 2);
			paymentStack.Children.Add(CaptionLabel(AppResources.Payment_Order));
			labelPayment = ValueLabel("SelectedPayment");
			paymentStack.Children.Add(labelPayment);
			amountGrid.Children.Add(paymentStack);
			stackLayoutClaimView.Children.Add(amountGrid);

			contentStack.Children.Add(stackLayoutClaimView);

			// Submitted document view
			stackLayoutSubmitDocumentView = new StackLayout { IsVisible = false, Spacing = 20 };

			var accountGrid = new Grid { RowDefinitions = AutoRows(), ColumnDefinitions = StarColumns() };
			accountGrid.Children.Add(CaptionLabel(AppResources.Account));
			accountGrid.Children.Add(ValueLabel("TransactionDetail.planName", 0, 1));
			accountGrid.Children.Add(CaptionLabel(AppResources.Claim_Line_Id, 1, 0));
			accountGrid.Children.Add(ValueLabel("TransactionDetail.claimLineId", 1, 1));
			stackLayoutSubmitDocumentView.Children.Add(accountGrid);

			var transactionDatesGrid = new Grid { RowDefinitions = AutoRows(), ColumnDefinitions = StarColumns() };
			transactionDatesGrid.Children.Add(CaptionLabel(AppResources.Start_Date));
			transactionDatesGrid.Children.Add(ValueLabel("TransactionDetail.startDateDisplayString", 0, 1));
			transactionDatesGrid.Children.Add(CaptionLabel(AppResources.End_Date, 1, 0));
			transactionDatesGrid.Children.Add(ValueLabel("TransactionDetail.endDateDisplayString", 1, 1));
			stackLayoutSubmitDocumentView.Children.Add(transactionDatesGrid);

			var amountPaidGrid = new Grid { RowDefinitions = AutoRows(), ColumnDefinitions = StarColumns() };
			var amountPaidLabel = CaptionLabel(AppResources.Amount_Paid);
			amountPaidLabel.VerticalOptions = LayoutOptions.Center;
			amountPaidGrid.Children.Add(amountPaidLabel);
			amountPaidGrid.Children.Add(ValueLabel("TransactionDetail.amountPaidDisplayString", 0, 1));
			amountPaidGrid.Children.Add(CaptionLabel(AppResources.Documentation_Required_Amount, 1, 0));
			amountPaidGrid.Children.Add(ValueLabel("TransactionDetail.documentAmountDisplayString", 1, 1));
			stackLayoutSubmitDocumentView.Children.Add(amountPaidGrid);

			providerGrid = new Grid { RowDefinitions = AutoRows(), ColumnDefinitions = StarColumns(), IsVisible = false };
			stackLayoutSubmitDocumentView.Children.Add(providerGrid);

			repayGrid = new Grid { RowDefinitions = AutoRows(), ColumnDefinitions = StarColumns(), IsVisible = false };
			stackLayoutSubmitDocumentView.Children.Add(repayGrid);

			contentStack.Children.Add(stackLayoutSubmitDocumentView);

			// Attachments
			var attachmentStack = new StackLayout { Orientation = StackOrientation.Vertical };
			attachmentStack.Children.Add(CaptionLabel(AppResources.Attachments));

			attachmentCollectionView = new CollectionView
			{
				VerticalScrollBarVisibility = ScrollBarVisibility.Never,
				ItemsLayout = new GridItemsLayout(3, ItemsLayoutOrientation.Vertical)
				{
					HorizontalItemSpacing = 3,
					VerticalItemSpacing = 10
				}
			};
			attachmentCollectionView.SetBinding(HeightRequestProperty, "AttachmentListHeightRequest");
			attachmentCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "AttachmentList");

			var attachmentTemplateLoader = new AttachmentItemTemplate { root = this };
			var attachmentTemplate = new DataTemplate(attachmentTemplateLoader.LoadDataTemplate);
			attachmentTemplateLoader.parentValues = new object[]
			{
				attachmentTemplate, attachmentCollectionView, attachmentStack, contentStack, pancakeView,
				cardGrid, mainGrid, scrollView, bodyGrid, mainstack, this
			};
			attachmentCollectionView.ItemTemplate = attachmentTemplate;

			var emptyGrid = new Grid();
			emptyGrid.Children.Add(new Label
			{
				Text = AppResources.No_Attachment_available,
				TextColor = Color.Gray,
				FontSize = 12,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			});
			attachmentCollectionView.EmptyView = emptyGrid;

			attachmentStack.Children.Add(attachmentCollectionView);
			contentStack.Children.Add(attachmentStack);

			labelAttachmentValidation = new Label
			{
				IsVisible = false,
				Margin = new Thickness(10, 0),
				Text = AppResources.This_field_required,
				FontSize = 12,
				TextColor = Color.Red
			};
			contentStack.Children.Add(labelAttachmentValidation);

			pancakeView.Content = contentStack;
			cardGrid.Children.Add(pancakeView);
			mainGrid.Children.Add(cardGrid);
			scrollView.Content = mainGrid;
			bodyGrid.Children.Add(scrollView);

			// Footer
			var footerStack = new StackLayout
			{
				BackgroundColor = Color.White,
				Padding = new Thickness(10, 5),
				Spacing = 0,
				VerticalOptions = LayoutOptions.End
			};

			stackLayoutTerms = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				IsVisible = false
			};

			var termsCheckBox = new CheckBox
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			termsCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IsTermsConditionRead");
			stackLayoutTerms.Children.Add(termsCheckBox);

			var termsText = new FormattedString();
			termsText.Spans.Add(new Span { Text = AppResources.I_Accept_the, TextColor = Color.Black });
			termsText.Spans.Add(new Span
			{
				Text = AppResources.Terms_Conditions,
				TextColor = Color.FromHex("#0099CC"),
				TextDecorations = TextDecorations.Underline
			});

			var termsLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				FormattedText = termsText
			};
			var termsTap = new TapGestureRecognizer();
			termsTap.SetBinding(TapGestureRecognizer.CommandProperty, "TermsandConditionsCommand");
			termsLabel.GestureRecognizers.Add(termsTap);
			stackLayoutTerms.Children.Add(termsLabel);
			footerStack.Children.Add(stackLayoutTerms);

			var submitButton = new Button
			{
				Text = AppResources.Submit,
				TextColor = StaticResource<Color>("NavigationBarTextColor"),
				BackgroundColor = StaticResource<Color>("NavigationBarColor"),
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			submitButton.SetBinding(Button.CommandProperty, "SubmitClaimCommand");
			footerStack.Children.Add(submitButton);

			bodyGrid.Children.Add(footerStack);
			mainstack.Children.Add(bodyGrid);

			Content = mainstack;
		}

		private StackLayout mainstack;
		private Grid mainGrid;
		private Label labelPageTitle;
		private Label labelHeaderTitle;
		private StackLayout stackLayoutClaimView;
		private Label labelProvider;
		private Label labelProviderVal;
		private Label labelPayment;
		private StackLayout stackLayoutSubmitDocumentView;
		private Grid providerGrid;
		private Grid repayGrid;
		private CollectionView attachmentCollectionView;
		private Label labelAttachmentValidation;
		private StackLayout stackLayoutTerms;

		/// <summary>
		/// Attachment item template: the items come from the page's CreateAttachmentItemTemplate.
		/// </summary>
		private class AttachmentItemTemplate
		{
			public ClaimReviewPage root;
			public object[] parentValues;

			public object LoadDataTemplate()
			{
				// Each item gets fresh content from a new template returned by the page.
				return root.CreateAttachmentItemTemplate().CreateContent();
			}
		}

		private static T StaticResource<T>(string key)
		{
			return (T)Application.Current.Resources[key];
		}

		private static Label CaptionLabel(string text, int column = 0, int row = 0)
		{
			var label = new Label
			{
				Text = text,
				Style = StaticResource<Style>("TransLabelFontStyle")
			};
			Grid.SetColumn(label, column);
			Grid.SetRow(label, row);
			return label;
		}

		private static Label ValueLabel(string path, int column = 0, int row = 0, string stringFormat = null)
		{
			var label = new Label { Style = StaticResource<Style>("MediumFontStyle") };
			// For example, "${0:N}" shows an amount of 1234.5 as "$1,234.50" under an en-US
			// culture.
			label.SetBinding(Label.TextProperty, path, stringFormat: stringFormat);
			Grid.SetColumn(label, column);
			Grid.SetRow(label, row);
			return label;
		}

		private static RowDefinitionCollection AutoRows()
		{
			return new RowDefinitionCollection
			{
				new RowDefinition { Height = GridLength.Auto },
				new RowDefinition { Height = GridLength.Auto }
			};
		}

		/// <summary>
		/// The equal 50-star widths split the grid into halves.
		/// </summary>
		private static ColumnDefinitionCollection StarColumns()
		{
			return new ColumnDefinitionCollection
			{
				new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
				new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
			};
		}
	}
}
