// Stand-in for Xamarin.Forms BindableObject/BindableProperty: layered property store (local, style, trigger), callbacks, coercion, bindings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

        public static readonly object UnsetValue = new object();

        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
            CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isReadOnly, bool isAttached)
        {
            // There is no null check on propertyName, returnType or declaringType here.
            // Xamarin.Forms throws ArgumentNullException for each of these.
            if (defaultBindingMode == BindingMode.Default)
                defaultBindingMode = BindingMode.OneWay;
            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            // In this stub, a non-null default value that is not of the return type goes through
            // TypeConversion and is kept unchanged if that fails. Xamarin.Forms instead throws an
            // ArgumentException when the default value does not match the return type.
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null && !returnType.IsInstanceOfType(defaultValue))
                defaultValue = TypeConversion.Convert(defaultValue, returnType, out var converted) ? converted : defaultValue;
            DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode;
            ValidateValue = validateValue;
            PropertyChanged = propertyChanged;
            PropertyChanging = propertyChanging;
            CoerceValue = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            IsReadOnly = isReadOnly;
            IsAttached = isAttached;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; }
        internal bool IsAttached { get; }
        internal ValidateValueDelegate ValidateValue { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal BindingPropertyChangingDelegate PropertyChanging { get; }
        internal CoerceValueDelegate CoerceValue { get; }
        internal CreateDefaultValueDelegate DefaultValueCreator { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, false);
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, true);
        }

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode,
                validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true, false));
        }

        public override string ToString() => DeclaringType?.Name + "." + PropertyName;
    }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty property)
        {
            BindableProperty = property;
        }

        public BindableProperty BindableProperty { get; }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal sealed class Slot
        {
            public object Local;
            public bool HasLocal;
            public bool Inherited;
            public object StyleValue;
            public bool HasStyle;
            public List<KeyValuePair<object, object>> Triggers;
            public object Default;
            public bool HasDefault;
            public object Effective;
            public bool HasEffective;
            public BindingExpression Binding;
        }

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
            typeof(BindableObject), null, BindingMode.OneWay, null, BindingContextPropertyChanged);

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext { get => GetValue(BindingContextProperty); set => SetValue(BindingContextProperty, value); }

        internal Slot GetSlot(BindableProperty property, bool create)
        {
            if (!_slots.TryGetValue(property, out var slot) && create)
            {
                slot = new Slot();
                _slots[property] = slot;
            }
            return slot;
        }

        internal object DefaultOf(BindableProperty property) => DefaultOf(property, GetSlot(property, true));

        object DefaultOf(BindableProperty property, Slot slot)
        {
            if (property.DefaultValueCreator == null)
                return property.DefaultValue;
            if (!slot.HasDefault)
            {
                slot.Default = property.DefaultValueCreator(this);
                slot.HasDefault = true;
            }
            return slot.Default;
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            var slot = GetSlot(property, property.DefaultValueCreator != null);
            if (slot == null)
                return property.DefaultValue;
            if (slot.HasEffective)
                return slot.Effective;
            return DefaultOf(property, slot);
        }

        public bool IsSet(BindableProperty targetProperty)
        {
            var slot = GetSlot(targetProperty, false);
            return slot != null && (slot.HasLocal || slot.HasStyle || (slot.Triggers != null && slot.Triggers.Count > 0));
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            if (property.IsReadOnly)
                throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            // A binding handed in as the value of an object-typed property (XAML {Binding} on CommandParameter...) is applied as a binding.
            if (value is BindingBase binding && property.ReturnType == typeof(object))
            {
                SetBinding(property, binding);
                return;
            }
            SetLocal(property, value, clearOneWayBinding: true);
        }

        public void SetValue(BindablePropertyKey propertyKey, object value)
        {
            if (propertyKey == null)
                throw new ArgumentNullException(nameof(propertyKey));
            SetLocal(propertyKey.BindableProperty, value, clearOneWayBinding: true);
        }

        internal void SetValueFromRenderer(BindableProperty property, object value)
        {
            SetLocal(property, value, clearOneWayBinding: false);
        }

        internal void SetLocal(BindableProperty property, object value, bool clearOneWayBinding, bool fromBinding = false, bool inherited = false)
        {
            value = Prepare(property, value, throwOnError: !fromBinding);
            var slot = GetSlot(property, true);
            if (clearOneWayBinding && slot.Binding != null)
            {
                var mode = slot.Binding.EffectiveMode;
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime)
                    RemoveBinding(property);
            }
            slot.Local = value;
            slot.HasLocal = true;
            slot.Inherited = inherited;
            Recompute(property, slot, fromBinding);
        }

        object Prepare(BindableProperty property, object value, bool throwOnError)
        {
            if (!TypeConversion.Convert(value, property, out var converted))
            {
                if (throwOnError)
                    throw new ArgumentException($"Value of type {value?.GetType().Name} can not be converted to {property.ReturnType.Name} for property {property.PropertyName}.");
                converted = property.DefaultValue;
            }
            if (property.ValidateValue != null && !property.ValidateValue(this, converted))
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            return converted;
        }

        internal void SetLayerValue(BindableProperty property, object value, bool style, object owner)
        {
            value = Prepare(property, value, throwOnError: false);
            var slot = GetSlot(property, true);
            if (style)
            {
                slot.StyleValue = value;
                slot.HasStyle = true;
            }
            else
            {
                slot.Triggers = slot.Triggers ?? new List<KeyValuePair<object, object>>();
                slot.Triggers.RemoveAll(p => p.Key == owner);
                slot.Triggers.Add(new KeyValuePair<object, object>(owner, value));
            }
            Recompute(property, slot, false);
        }

        internal void ClearLayerValue(BindableProperty property, bool style, object owner)
        {
            var slot = GetSlot(property, false);
            if (slot == null)
                return;
            if (style)
                slot.HasStyle = false;
            else
                slot.Triggers?.RemoveAll(p => p.Key == owner);
            Recompute(property, slot, false);
        }

        public void ClearValue(BindableProperty property)
        {
            if (property.IsReadOnly)
                throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            ClearLocal(property);
        }

        void ClearLocal(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            if (slot == null)
                return;
            slot.HasLocal = false;
            slot.Local = null;
            Recompute(property, slot, true);
        }

        internal void CoerceValue(BindableProperty property) => Recompute(property, GetSlot(property, true), true);

        void Recompute(BindableProperty property, Slot slot, bool fromBinding)
        {
            object value;
            if (slot.Triggers != null && slot.Triggers.Count > 0)
                value = slot.Triggers[slot.Triggers.Count - 1].Value;
            else if (slot.HasLocal)
                value = slot.Local;
            else if (slot.HasStyle)
                value = slot.StyleValue;
            else
                value = DefaultOf(property, slot);
            if (property.CoerceValue != null)
                value = property.CoerceValue(this, value);

            var original = slot.HasEffective ? slot.Effective : DefaultOf(property, slot);
            slot.Effective = value;
            slot.HasEffective = true;
            if (Equals(original, value))
                return;

            slot.Effective = original;
            property.PropertyChanging?.Invoke(this, original, value);
            OnPropertyChanging(property.PropertyName);
            slot.Effective = value;
            if (!fromBinding && slot.Binding != null)
                slot.Binding.PushToSource();
            OnPropertyChanged(property.PropertyName);
            property.PropertyChanged?.Invoke(this, original, value);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null)
                throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null)
                throw new ArgumentNullException(nameof(binding));
            var slot = GetSlot(targetProperty, true);
            slot.Binding?.Detach();
            slot.Binding = null;
            var expression = new BindingExpression(this, targetProperty, binding);
            slot.Binding = expression;
            expression.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            if (slot?.Binding == null)
                return;
            slot.Binding.Detach();
            slot.Binding = null;
        }

        internal IEnumerable<BindingExpression> Bindings => _slots.Values.Where(s => s.Binding != null).Select(s => s.Binding).ToList();

        internal void ReapplyBindings(bool onlyRelative)
        {
            foreach (var expression in Bindings)
            {
                if (expression.Property == BindingContextProperty)
                    continue;
                if (onlyRelative ? expression.IsRelative : !expression.HasExplicitSource)
                    expression.Apply();
            }
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            var slot = bindable.GetSlot(BindingContextProperty, true);
            if (slot.HasLocal && !slot.Inherited)
                return;
            if (slot.Binding != null)
            {
                slot.Binding.Apply();
                return;
            }
            bindable.SetLocal(BindingContextProperty, value, clearOneWayBinding: false, fromBinding: true, inherited: true);
        }

        static void BindingContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            bindable.ReapplyBindings(false);
            bindable.OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
        {
            self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
        }
    }

    // Converts values the way bindings, setters and triggers need (numbers, strings, enums, implicit operators, Forms type converters).
    internal static class TypeConversion
    {
        public static bool Convert(object value, Type type, out object result)
        {
            result = value;
            if (type == null || type == typeof(object))
                return true;
            if (value == null)
            {
                if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                {
                    result = Activator.CreateInstance(type);
                    return true;
                }
                return true;
            }
            if (type.IsInstanceOfType(value))
                return true;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target == typeof(string))
                {
                    result = value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
                    return true;
                }
                var implicitOp = FindImplicit(target, value.GetType());
                if (implicitOp != null)
                {
                    result = implicitOp.Invoke(null, new[] { value });
                    return true;
                }
                if (value is string s)
                {
                    if (target.IsEnum)
                    {
                        result = Enum.Parse(target, s.Trim(), true);
                        return true;
                    }
                    var converter = TypeConverterAttribute.GetConverter(target);
                    if (converter != null)
                    {
                        result = converter.ConvertFromInvariantString(s);
                        return true;
                    }
                    if (target == typeof(bool))
                    {
                        result = bool.Parse(s.Trim());
                        return true;
                    }
                    if (target == typeof(Type))
                        return false;
                }
                if (target.IsEnum && value is IConvertible)
                {
                    result = Enum.ToObject(target, value);
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    result = System.Convert.ChangeType(value, target, value is string ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        // Strings also go through the converter on the property's CLR wrapper (FontSize="Small" in a Setter).
        public static bool Convert(object value, BindableProperty property, out object result)
        {
            if (value is string s && !property.ReturnType.IsInstanceOfType(value))
            {
                var attribute = property.DeclaringType?.GetProperty(property.PropertyName)?.GetCustomAttribute<TypeConverterAttribute>();
                if (attribute?.ConverterType != null)
                {
                    try
                    {
                        result = ((TypeConverter)Activator.CreateInstance(attribute.ConverterType)).ConvertFromInvariantString(s);
                        return true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return Convert(value, property.ReturnType, out result);
        }

        static MethodInfo FindImplicit(Type target, Type source)
        {
            foreach (var owner in new[] { target, source })
            {
                foreach (var m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    if (m.Name != "op_Implicit" || m.ReturnType != target)
                        continue;
                    var p = m.GetParameters();
                    if (p.Length == 1 && p[0].ParameterType.IsAssignableFrom(source))
                        return m;
                }
            }
            return null;
        }

        public static bool AreEqual(object value, object other)
        {
            if (Equals(value, other))
                return true;
            if (value == null || other == null)
                return false;
            return Convert(value, other.GetType(), out var converted) && Equals(converted, other);
        }
    }
}
