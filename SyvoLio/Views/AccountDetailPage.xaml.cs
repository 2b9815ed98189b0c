/*
 * Builds the account detail page and sets up how its two bindable stacks render their items. Rows
 * in accountDetailsStack are built in code: each item shows its Key beside an optional
 * question-mark icon, and its Value on the right. The icon's visibility and its tap command both
 * bind upward to the enclosing AccountDetailPageViewModel, because each row's own binding context
 * is the item. Styles and converters come from FindStaticResource, which looks in page resources
 * before application resources.
 */
using SyvoLio.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountDetailPage : ContentPage
    {
        public AccountDetailPage()
        {
            InitializeComponent();
            // A new grid is built by CreatePropertyRow for each item in the stack's ItemsSource,
            // so rows share no controls.
            BindableLayout.SetItemTemplate(accountDetailsStack, new DataTemplate(CreatePropertyRow));
            BindableLayout.SetItemTemplate(messagesStack, LoadDataTemplate());
        }

        private object CreatePropertyRow()
        {
            var grid = new Grid
            {
                ColumnSpacing = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The name column takes the remaining width; the value column sizes to its text.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var nameStack = new StackLayout { Orientation = StackOrientation.Horizontal };

            var propertyNameLabel = new Label
            {
                StyleId = "lbl_propertyname",
                Style = (Style)FindStaticResource("TransLabelFontStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            propertyNameLabel.SetBinding(Label.TextProperty, new Binding("Key"));
            nameStack.Children.Add(propertyNameLabel);

            var questionImage = new CachedImage
            {
                Source = "question_mark",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 20,
                WidthRequest = 20,
                IsVisible = false
            };

            // The icon appears only when both conditions hold at once: the view model's
            // PlanDetails.planType equals "HSA", and nullValueConverter applied to the row's label
            // text produces "true".
            var showQuestionTrigger = new MultiTrigger(typeof(CachedImage));
            showQuestionTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("PlanDetails.planType",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AccountDetailPageViewModel))),
                Value = "HSA"
            });
            showQuestionTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Text",
                    converter: (IValueConverter)FindStaticResource("nullValueConverter"),
                    source: propertyNameLabel),
                Value = "true"
            });
            showQuestionTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            questionImage.Triggers.Add(showQuestionTrigger);

            var questionTap = new TapGestureRecognizer();
            // The command is found on the ancestor view model, while the parameter is the row's
            // Key, which tells the command which property was tapped.
            questionTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("QuestionCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AccountDetailPageViewModel))));
            questionTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Key"));
            questionImage.GestureRecognizers.Add(questionTap);

            nameStack.Children.Add(questionImage);
            grid.Children.Add(nameStack);

            var valueLabel = new Label
            {
                Style = (Style)FindStaticResource("cardRowValueStyle")
            };
            valueLabel.SetBinding(Label.TextProperty, new Binding("Value",
                converter: (IValueConverter)FindStaticResource("typeCheckConverter")));
            // nameStack has no column set, so it stays in column 0.
            Grid.SetColumn(valueLabel, 1);
            grid.Children.Add(valueLabel);

            return grid;
        }

        /// <summary>
        /// Returns null when neither dictionary has the key, so the callers' casts then yield a
        /// null style or converter.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
