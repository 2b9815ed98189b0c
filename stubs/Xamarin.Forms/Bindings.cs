// Stand-in for Xamarin.Forms bindings: Binding/RelativeBindingSource/IValueConverter, applied per target with path subscription.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        /// <summary>
        /// These setters accept changes at any time, even after the binding has been applied, and
        /// an applied BindingExpression reads the new values on its next Apply. Xamarin.Forms
        /// throws InvalidOperationException when a binding is changed while it is applied.
        /// </summary>
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }
        internal bool HasTargetNullValue => TargetNullValue != null;
        internal bool HasFallbackValue => FallbackValue != null;
    }

    public sealed class Binding : BindingBase
    {
        public static readonly object DoNothing = new object();

        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            // A null or blank path is accepted here, and Parse later turns it into an empty path,
            // so the binding yields the source object itself. The Xamarin.Forms constructor throws
            // for a null or whitespace path.
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    public enum RelativeBindingSourceMode { TemplatedParent, Self, FindAncestor, FindAncestorBindingContext }

    public sealed class RelativeBindingSource
    {
        /// <summary>
        /// A null ancestorType is not rejected for the two find-ancestor modes, unlike
        /// Xamarin.Forms, which throws.
        /// </summary>
        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null, int ancestorLevel = 1)
        {
            Mode = mode;
            AncestorType = ancestorType;
            AncestorLevel = ancestorLevel;
        }

        public RelativeBindingSourceMode Mode { get; }
        public Type AncestorType { get; }
        public int AncestorLevel { get; }
        public static RelativeBindingSource Self { get; } = new RelativeBindingSource(RelativeBindingSourceMode.Self);
    }

    // One applied binding: a target property on one object, following the source path and pushing back for two-way modes.
    internal sealed class BindingExpression
    {
        readonly BindableObject _target;
        readonly BindingBase _binding;
        readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> _subscriptions =
            new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();
        object _lastSourceObject;
        PropertyInfo _lastProperty;
        object[] _lastIndex;
        bool _leafResolved;
        bool _applying;
        bool _detached;

        public BindingExpression(BindableObject target, BindableProperty property, BindingBase binding)
        {
            _target = target;
            Property = property;
            _binding = binding;
        }

        public BindableProperty Property { get; }
        Binding Binding => _binding as Binding;

        public BindingMode EffectiveMode => _binding.Mode == BindingMode.Default ? Property.DefaultBindingMode : _binding.Mode;
        public bool HasExplicitSource => Binding?.Source != null && !(Binding.Source is RelativeBindingSource);
        public bool IsRelative => Binding?.Source is RelativeBindingSource;

        public void Detach()
        {
            _detached = true;
            Unsubscribe();
        }

        void Unsubscribe()
        {
            foreach (var s in _subscriptions)
                s.Key.PropertyChanged -= s.Value;
            _subscriptions.Clear();
        }

        object ResolveSource()
        {
            var binding = Binding;
            if (binding?.Source is RelativeBindingSource relative)
            {
                switch (relative.Mode)
                {
                    case RelativeBindingSourceMode.Self:
                        return _target;
                    case RelativeBindingSourceMode.TemplatedParent:
                        // In this stub, TemplatedParent resolves to the target's direct Parent.
                        // Xamarin.Forms resolves it to the control whose ControlTemplate produced
                        // the element, which can be several levels up.
                        return (_target as Element)?.Parent;
                    default:
                        var level = 0;
                        for (var e = (_target as Element)?.Parent; e != null; e = e.Parent)
                        {
                            if (relative.Mode == RelativeBindingSourceMode.FindAncestor && relative.AncestorType.IsInstanceOfType(e) && ++level >= relative.AncestorLevel)
                                return e;
                            if (relative.Mode == RelativeBindingSourceMode.FindAncestorBindingContext && relative.AncestorType.IsInstanceOfType(e.BindingContext)
                                && ++level >= relative.AncestorLevel)
                                return e.BindingContext;
                        }
                        return null;
                }
            }
            if (binding?.Source != null)
                return binding.Source;
            if (Property == BindableObject.BindingContextProperty)
                return (_target as Element)?.Parent?.BindingContext;
            return _target.BindingContext;
        }

        public void Apply()
        {
            if (_detached)
                return;
            var mode = EffectiveMode;
            Unsubscribe();
            var source = ResolveSource();
            var parts = Parse(Binding?.Path);
            var value = Walk(source, parts, mode == BindingMode.OneWay || mode == BindingMode.TwoWay);
            if (mode == BindingMode.OneWayToSource)
            {
                PushToSource();
                return;
            }
            SetTarget(value);
        }

        void SetTarget(object value)
        {
            if (_detached || _applying)
                return;
            _applying = true;
            try
            {
                _target.SetLocal(Property, ToTarget(value), clearOneWayBinding: false, fromBinding: true);
            }
            finally
            {
                _applying = false;
            }
        }

        object ToTarget(object value)
        {
            if (!_leafResolved)
                return _binding.HasFallbackValue ? _binding.FallbackValue : _target.DefaultOf(Property);
            var binding = Binding;
            if (binding?.Converter != null)
            {
                value = binding.Converter.Convert(value, Property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == Xamarin.Forms.Binding.DoNothing || value == BindableProperty.UnsetValue)
                    return _binding.HasFallbackValue ? _binding.FallbackValue : _target.DefaultOf(Property);
            }
            if (value == null && _binding.HasTargetNullValue)
                return _binding.TargetNullValue;
            if (_binding.StringFormat != null && value != null)
                value = string.Format(CultureInfo.CurrentCulture, _binding.StringFormat, value);
            if (!TypeConversion.Convert(value, Property.ReturnType, out var converted))
                return _binding.HasFallbackValue ? _binding.FallbackValue : _target.DefaultOf(Property);
            return converted;
        }

        public void PushToSource()
        {
            if (_detached || _applying)
                return;
            var mode = EffectiveMode;
            if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource)
                return;
            if (mode == BindingMode.OneWayToSource && _lastProperty == null)
            {
                var parts = Parse(Binding?.Path);
                Walk(ResolveSource(), parts, false);
            }
            if (_lastSourceObject == null || _lastProperty == null || !_lastProperty.CanWrite)
                return;
            var value = _target.GetValue(Property);
            var binding = Binding;
            if (binding?.Converter != null)
                value = binding.Converter.ConvertBack(value, _lastProperty.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            if (value == Xamarin.Forms.Binding.DoNothing)
                return;
            if (!TypeConversion.Convert(value, _lastProperty.PropertyType, out var converted))
                return;
            _applying = true;
            try
            {
                _lastProperty.SetValue(_lastSourceObject, converted, _lastIndex);
            }
            catch (Exception)
            {
            }
            finally
            {
                _applying = false;
            }
        }

        sealed class PathPart
        {
            public string Name;
            public string Index;
        }

        static List<PathPart> Parse(string path)
        {
            var parts = new List<PathPart>();
            if (string.IsNullOrWhiteSpace(path))
                return parts;
            path = path.Trim();
            if (path == ".")
                return parts;
            foreach (var raw in path.Split('.'))
            {
                var segment = raw.Trim();
                if (segment.Length == 0)
                    continue;
                var open = segment.IndexOf('[');
                if (open < 0)
                {
                    parts.Add(new PathPart { Name = segment });
                    continue;
                }
                if (open > 0)
                    parts.Add(new PathPart { Name = segment.Substring(0, open) });
                while (open >= 0)
                {
                    var close = segment.IndexOf(']', open);
                    parts.Add(new PathPart { Index = segment.Substring(open + 1, close - open - 1).Trim() });
                    open = segment.IndexOf('[', close);
                }
            }
            return parts;
        }

        object Walk(object current, List<PathPart> parts, bool subscribe)
        {
            _lastSourceObject = null;
            _lastProperty = null;
            _lastIndex = null;
            _leafResolved = false;
            if (current == null && parts.Count > 0)
                return null;
            for (var i = 0; i < parts.Count; i++)
            {
                if (current == null)
                    return null;
                var part = parts[i];
                if (subscribe && current is INotifyPropertyChanged npc)
                {
                    var name = part.Name ?? "Item";
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || (part.Index != null && e.PropertyName.StartsWith("Item[", StringComparison.Ordinal)))
                            OnSourceChanged();
                    };
                    npc.PropertyChanged += handler;
                    _subscriptions.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(npc, handler));
                }
                var type = current.GetType();
                PropertyInfo property;
                object[] index = null;
                if (part.Name != null)
                {
                    property = GetProperty(type, part.Name);
                    if (property == null)
                        return null;
                }
                else
                {
                    if (current is Array array)
                    {
                        if (i == parts.Count - 1)
                        {
                            _leafResolved = true;
                        }
                        current = array.GetValue(int.Parse(part.Index, CultureInfo.InvariantCulture));
                        continue;
                    }
                    property = type.GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1
                        && (p.GetIndexParameters()[0].ParameterType == typeof(int) || p.GetIndexParameters()[0].ParameterType == typeof(string)));
                    if (property == null)
                        return null;
                    var indexType = property.GetIndexParameters()[0].ParameterType;
                    if (!TypeConversion.Convert(part.Index, indexType, out var indexValue))
                        return null;
                    index = new[] { indexValue };
                }
                if (i == parts.Count - 1)
                {
                    _lastSourceObject = current;
                    _lastProperty = property;
                    _lastIndex = index;
                }
                try
                {
                    current = property.CanRead ? property.GetValue(current, index) : null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            _leafResolved = true;
            return current;
        }

        static PropertyInfo GetProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0)
                    return p;
            }
            foreach (var i in type.GetInterfaces())
            {
                var p = i.GetProperty(name);
                if (p != null)
                    return p;
            }
            return null;
        }

        void OnSourceChanged()
        {
            if (_detached || _applying)
                return;
            Apply();
        }
    }
}
