// Stand-in for Xamarin.Forms type converters: the string forms XAML and code use for colors, thicknesses, grid lengths, row/column definitions, layout options, images, keyboards, font sizes.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public abstract class TypeConverter
    {
        public virtual bool CanConvertFrom(Type sourceType) => sourceType == typeof(string);

        public virtual object ConvertFromInvariantString(string value) => throw new NotSupportedException();

        internal static string[] Split(string value) =>
            value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();

        internal static double Number(string value) => double.Parse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture);

        internal static string StripPrefix(string value, string prefix)
        {
            value = value.Trim();
            return value.StartsWith(prefix + ".", StringComparison.Ordinal) ? value.Substring(prefix.Length + 1) : value;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TypeConverterAttribute : Attribute
    {
        static readonly ConcurrentDictionary<Type, TypeConverter> s_converters = new ConcurrentDictionary<Type, TypeConverter>();

        public TypeConverterAttribute(Type type)
        {
            ConverterTypeName = type.AssemblyQualifiedName;
            ConverterType = type;
        }

        public TypeConverterAttribute(string typeName)
        {
            ConverterTypeName = typeName;
            ConverterType = Type.GetType(typeName);
        }

        public string ConverterTypeName { get; }
        internal Type ConverterType { get; }

        internal static TypeConverter GetConverter(Type type) => s_converters.GetOrAdd(type, t =>
        {
            var attribute = t.GetCustomAttribute<TypeConverterAttribute>();
            return attribute?.ConverterType == null ? null : (TypeConverter)Activator.CreateInstance(attribute.ConverterType);
        });
    }

    public class ColorTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (value == null)
                throw new InvalidOperationException("Cannot convert null into Xamarin.Forms.Color");
            value = StripPrefix(value, "Color");
            if (value.StartsWith("#", StringComparison.Ordinal))
                return Color.FromHex(value);
            if (string.Equals(value, "Default", StringComparison.OrdinalIgnoreCase))
                return Color.Default;
            if (string.Equals(value, "Transparent", StringComparison.OrdinalIgnoreCase))
                return Color.Transparent;
            var named = Color.Names.Split(',').FirstOrDefault(n => n.StartsWith(value + ":", StringComparison.OrdinalIgnoreCase));
            if (named != null)
                return Color.FromHex(named.Substring(named.IndexOf(':') + 1));
            if (value.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
            {
                var parts = Split(value.Substring(value.IndexOf('(') + 1).TrimEnd(')'));
                var alpha = parts.Length > 3 ? Number(parts[3]) : 1;
                return Color.FromRgba(Number(parts[0]) / 255, Number(parts[1]) / 255, Number(parts[2]) / 255, alpha);
            }
            // Strings in hsl(...) or hsla(...) form reach this throw in this stub, unlike the
            // Xamarin.Forms ColorTypeConverter, which converts them.
            throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.Color");
        }
    }

    public class ThicknessTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var parts = Split(value ?? "");
            switch (parts.Length)
            {
                case 1:
                    return new Thickness(Number(parts[0]));
                case 2:
                    return new Thickness(Number(parts[0]), Number(parts[1]));
                case 4:
                    return new Thickness(Number(parts[0]), Number(parts[1]), Number(parts[2]), Number(parts[3]));
                default:
                    throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.Thickness");
            }
        }
    }

    public class CornerRadiusTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var parts = Split(value ?? "");
            if (parts.Length == 1)
                return new CornerRadius(Number(parts[0]));
            if (parts.Length == 4)
                return new CornerRadius(Number(parts[0]), Number(parts[1]), Number(parts[2]), Number(parts[3]));
            throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.CornerRadius");
        }
    }

    public sealed class LayoutOptionsConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var name = StripPrefix(value ?? "", "LayoutOptions");
            var field = typeof(LayoutOptions).GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (field == null)
                throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.LayoutOptions");
            return field.GetValue(null);
        }
    }

    public class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            value = (value ?? "").Trim();
            if (string.Equals(value, "auto", StringComparison.OrdinalIgnoreCase))
                return GridLength.Auto;
            if (value == "*")
                return GridLength.Star;
            if (value.EndsWith("*", StringComparison.Ordinal))
                return new GridLength(Number(value.Substring(0, value.Length - 1)), GridUnitType.Star);
            return new GridLength(Number(value));
        }
    }

    public class RowDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var collection = new RowDefinitionCollection();
            var lengths = new GridLengthTypeConverter();
            foreach (var part in (value ?? "").Split(','))
                collection.Add(new RowDefinition { Height = (GridLength)lengths.ConvertFromInvariantString(part) });
            return collection;
        }
    }

    public class ColumnDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var collection = new ColumnDefinitionCollection();
            var lengths = new GridLengthTypeConverter();
            foreach (var part in (value ?? "").Split(','))
                collection.Add(new ColumnDefinition { Width = (GridLength)lengths.ConvertFromInvariantString(part) });
            return collection;
        }
    }

    public class PointTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var parts = Split(value ?? "");
            if (parts.Length != 2)
                throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.Point");
            return new Point(Number(parts[0]), Number(parts[1]));
        }
    }

    public sealed class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => string.IsNullOrWhiteSpace(value) ? null : (ImageSource)value.Trim();
    }

    public class KeyboardTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var name = StripPrefix(value ?? "", "Keyboard");
            var property = typeof(Keyboard).GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (property == null)
                throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.Keyboard");
            return property.GetValue(null);
        }
    }

    public class FontSizeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            value = (value ?? "").Trim();
            if (double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var size))
                return size;
            if (Enum.TryParse(StripPrefix(value, "NamedSize"), true, out NamedSize named))
                return Device.GetNamedSize(named, typeof(Label));
            throw new InvalidOperationException($"Cannot convert \"{value}\" into font size");
        }
    }

    public class ListStringTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) =>
            value?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).ToList();
    }
}
