// Stand-in for Xamarin.Forms.PancakeView: PancakeView is a ContentView that holds its corner radius, border and
// shadow as bindable properties (nothing is drawn); BorderMarkup and ShadowMarkup are the XAML markup extensions
// that build a Border and a DropShadow.
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public static readonly BindableProperty BorderProperty =
            BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView), null);

        public static readonly BindableProperty ShadowProperty =
            BindableProperty.Create(nameof(Shadow), typeof(DropShadow), typeof(PancakeView), null);

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Border Border
        {
            get => (Border)GetValue(BorderProperty);
            set => SetValue(BorderProperty, value);
        }

        public DropShadow Shadow
        {
            get => (DropShadow)GetValue(ShadowProperty);
            set => SetValue(ShadowProperty, value);
        }
    }

    public class Border
    {
        public Color Color { get; set; }

        public int Thickness { get; set; }

        public DashPattern DashPattern { get; set; } = new DashPattern();
    }

    // A dash pattern written in XAML as "8" or "8,4": dash and gap lengths.
    [TypeConverter(typeof(DashPatternTypeConverter))]
    public class DashPattern
    {
        public DashPattern(params int[] pattern)
        {
            Pattern = pattern;
        }

        public int[] Pattern { get; }
    }

    public class DashPatternTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            return new DashPattern(value.Split(',').Select(part => int.Parse(part.Trim(), CultureInfo.InvariantCulture)).ToArray());
        }
    }

    public class DropShadow
    {
        public Color Color { get; set; } = Color.Black;

        public Point Offset { get; set; }

        public float BlurRadius { get; set; }

        public float Opacity { get; set; } = 0.4f;
    }

    public class BorderMarkup : IMarkupExtension<Border>
    {
        public Color Color { get; set; }

        public int Thickness { get; set; }

        public DashPattern DashPattern { get; set; } = new DashPattern();

        public Border ProvideValue(IServiceProvider serviceProvider)
        {
            return new Border { Color = Color, Thickness = Thickness, DashPattern = DashPattern };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }

    public class ShadowMarkup : IMarkupExtension<DropShadow>
    {
        public Color Color { get; set; } = Color.Black;

        public Point Offset { get; set; }

        public float BlurRadius { get; set; }

        public float Opacity { get; set; } = 0.4f;

        public DropShadow ProvideValue(IServiceProvider serviceProvider)
        {
            return new DropShadow { Color = Color, Offset = Offset, BlurRadius = BlurRadius, Opacity = Opacity };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
