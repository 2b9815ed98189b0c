// Stand-in for Xamarin.Forms Element/VisualElement/View: element tree, BindingContext inheritance, name scopes, resources, gestures, behaviors, effects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);

        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);

        public object FindByName(string name) => name != null && _names.TryGetValue(name, out var value) ? value : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name))
                throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope", nameof(name));
            _names[name] = scopedElement;
        }
    }
}

namespace Xamarin.Forms
{
    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    public interface IElementController
    {
        void SetValueFromRenderer(BindableProperty property, object value);
        void SetValueFromRenderer(BindablePropertyKey propertyKey, object value);
    }

    public class Element : BindableObject, IElementController
    {
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element), null);

        readonly List<Element> _logicalChildren = new List<Element>();
        Dictionary<BindableProperty, string> _dynamicResources;
        Element _parent;
        IList<Effect> _effects;

        /// <summary>
        /// In this stub, setting AutomationId a second time just replaces the value, unlike
        /// Xamarin.Forms, whose setter throws InvalidOperationException once AutomationId already
        /// has a value.
        /// </summary>
        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }

        public string StyleId { get; set; }

        public IList<Effect> Effects => _effects ?? (_effects = new ObservableCollection<Effect>());

        public ReadOnlyCollection<Element> LogicalChildren => _logicalChildren.AsReadOnly();

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value)
                    return;
                _parent = value;
                if (value != null)
                    SetInheritedBindingContext(this, value.BindingContext);
                else
                    SetInheritedBindingContext(this, null);
                AncestorChanged();
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }

        protected virtual void OnParentSet()
        {
        }

        void AncestorChanged()
        {
            ApplyDynamicResources();
            ReapplyBindings(true);
            foreach (var child in _logicalChildren.ToList())
                child.AncestorChanged();
        }

        internal void AddLogicalChild(Element child)
        {
            if (child == null || _logicalChildren.Contains(child))
                return;
            if (child._parent != null && child._parent != this)
                child._parent.RemoveLogicalChild(child);
            _logicalChildren.Add(child);
            child.Parent = this;
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null || !_logicalChildren.Remove(child))
                return;
            if (child._parent == this)
                child.Parent = null;
        }

        protected override void OnBindingContextChanged()
        {
            foreach (var child in _logicalChildren.ToList())
                SetInheritedBindingContext(child, BindingContext);
            base.OnBindingContextChanged();
        }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                var scope = NameScope.GetNameScope(e);
                if (scope != null)
                    return scope.FindByName(name);
            }
            return null;
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            _dynamicResources = _dynamicResources ?? new Dictionary<BindableProperty, string>();
            _dynamicResources[property] = key;
            ApplyDynamicResources();
        }

        public void RemoveDynamicResource(BindableProperty property)
        {
            _dynamicResources?.Remove(property);
        }

        void ApplyDynamicResources()
        {
            if (_dynamicResources == null)
                return;
            foreach (var pair in _dynamicResources.ToList())
            {
                if (TryGetResource(pair.Value, out var value))
                    SetLocal(pair.Key, value, clearOneWayBinding: false);
            }
        }

        internal bool TryGetResource(string key, out object value)
        {
            value = null;
            if (key == null)
                return false;
            for (var e = this; e != null; e = e.Parent)
            {
                var resources = (e as VisualElement)?.ResourcesIfCreated ?? (e as Application)?.ResourcesIfCreated;
                if (resources != null && resources.TryGetValue(key, out value))
                    return true;
            }
            var app = Application.Current;
            return app?.ResourcesIfCreated != null && app.ResourcesIfCreated.TryGetValue(key, out value);
        }

        void IElementController.SetValueFromRenderer(BindableProperty property, object value) => SetValueFromRenderer(property, value);

        void IElementController.SetValueFromRenderer(BindablePropertyKey propertyKey, object value) => SetValueFromRenderer(propertyKey.BindableProperty, value);
    }

    // A list whose items become logical children of the owner (layout children, gesture recognizers, spans, cells...).
    public class ElementCollection<T> : ObservableCollection<T> where T : class
    {
        readonly Element _owner;

        public ElementCollection(Element owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _owner.AddLogicalChild(item as Element);
        }

        protected override void SetItem(int index, T item)
        {
            _owner.RemoveLogicalChild(this[index] as Element);
            base.SetItem(index, item);
            _owner.AddLogicalChild(item as Element);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _owner.RemoveLogicalChild(item as Element);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items)
                _owner.RemoveLogicalChild(item as Element);
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement;
            IsFocused = isFocused;
        }

        public bool IsFocused { get; }
        public VisualElement VisualElement { get; }
    }

    public class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
            propertyChanged: (b, o, n) =>
            {
                (o as Style)?.Unapply(b);
                (n as Style)?.Apply(b);
            });

        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        public INavigation Navigation => NavigationProxy.For(this);
    }

    public class VisualElement : NavigableElement
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true,
            coerceValue: (b, v) => ((VisualElement)b).IsEnabledCore && (bool)v);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement), null);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindablePropertyKey IsFocusedPropertyKey = BindableProperty.CreateReadOnly(nameof(IsFocused), typeof(bool), typeof(VisualElement), false,
            propertyChanged: (b, o, n) => ((VisualElement)b).OnIsFocusedChanged((bool)n));
        public static readonly BindableProperty IsFocusedProperty = IsFocusedPropertyKey.BindableProperty;
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(double), typeof(VisualElement), -1d);

        ResourceDictionary _resources;
        ObservableCollection<Behavior> _behaviors;
        ObservableCollection<TriggerBase> _triggers;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }

        protected virtual bool IsEnabledCore => true;

        protected void RefreshIsEnabledProperty() => CoerceValue(IsEnabledProperty);

        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }

        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);

        public bool IsFocused => (bool)GetValue(IsFocusedProperty);

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// This stub sets IsFocused itself and returns true whenever the element is enabled and
        /// visible, which raises Focused. Unfocus likewise clears IsFocused directly. In
        /// Xamarin.Forms, Focus returns true at once if already focused. Otherwise it raises a
        /// focus request for the platform renderer and returns that request's result, or false if
        /// nothing handles it.
        /// </summary>
        public bool Focus()
        {
            if (!IsEnabled || !IsVisible)
                return false;
            SetValue(IsFocusedPropertyKey, true);
            return true;
        }

        public void Unfocus() => SetValue(IsFocusedPropertyKey, false);

        void OnIsFocusedChanged(bool focused)
        {
            if (focused)
                Focused?.Invoke(this, new FocusEventArgs(this, true));
            else
                Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        internal ResourceDictionary ResourcesIfCreated => _resources;

        public ResourceDictionary Resources { get => _resources ?? (_resources = new ResourceDictionary()); set => _resources = value; }

        public IList<Behavior> Behaviors
        {
            get
            {
                if (_behaviors == null)
                {
                    _behaviors = new ObservableCollection<Behavior>();
                    // Clear raises a Reset notification whose OldItems is null, so this handler
                    // detaches nothing when the list is cleared. The Triggers handler below works
                    // the same way. Xamarin.Forms instead detaches each item from the element when
                    // its behavior or trigger collection is cleared.
                    _behaviors.CollectionChanged += (s, e) =>
                    {
                        foreach (Behavior b in e.OldItems ?? new List<Behavior>())
                            ((IAttachedObject)b).DetachFrom(this);
                        foreach (Behavior b in e.NewItems ?? new List<Behavior>())
                            ((IAttachedObject)b).AttachTo(this);
                    };
                }
                return _behaviors;
            }
        }

        public IList<TriggerBase> Triggers
        {
            get
            {
                if (_triggers == null)
                {
                    _triggers = new ObservableCollection<TriggerBase>();
                    _triggers.CollectionChanged += (s, e) =>
                    {
                        foreach (TriggerBase t in e.OldItems ?? new List<TriggerBase>())
                            ((IAttachedObject)t).DetachFrom(this);
                        foreach (TriggerBase t in e.NewItems ?? new List<TriggerBase>())
                            ((IAttachedObject)t).AttachTo(this);
                    };
                }
                return _triggers;
            }
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        ElementCollection<IGestureRecognizer> _gestureRecognizers;

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }

        public IList<IGestureRecognizer> GestureRecognizers => _gestureRecognizers ?? (_gestureRecognizers = new ElementCollection<IGestureRecognizer>(this));
    }

    public interface IGestureRecognizer
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int), typeof(TapGestureRecognizer), 1);

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }

        public event EventHandler Tapped;

        // What the platform does when the user taps the view this recognizer is attached to.
        public void SendTapped(Element sender)
        {
            var command = Command;
            var parameter = CommandParameter;
            Device.UserInput(() =>
            {
                if (command != null && command.CanExecute(parameter))
                    command.Execute(parameter);
                Tapped?.Invoke(sender, new TappedEventArgs(parameter));
            });
        }
    }

    public interface IAttachedObject
    {
        void AttachTo(BindableObject bindable);
        void DetachFrom(BindableObject bindable);
    }

    public abstract class Behavior : BindableObject, IAttachedObject
    {
        protected Behavior() : this(typeof(BindableObject))
        {
        }

        internal Behavior(Type associatedType)
        {
            AssociatedType = associatedType;
        }

        protected Type AssociatedType { get; }

        /// <summary>
        /// This stub attaches without checking its argument. Xamarin.Forms throws
        /// ArgumentNullException for null and InvalidOperationException when the object is not an
        /// AssociatedType. Here a null goes straight to OnAttachedTo, and an object of the wrong
        /// type only fails at the cast in Behavior&lt;T&gt;, with InvalidCastException.
        /// </summary>
        void IAttachedObject.AttachTo(BindableObject bindable) => OnAttachedTo(bindable);

        void IAttachedObject.DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);

        protected virtual void OnAttachedTo(BindableObject bindable)
        {
        }

        protected virtual void OnDetachingFrom(BindableObject bindable)
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            OnAttachedTo((T)bindable);
        }

        protected virtual void OnAttachedTo(T bindable)
        {
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            OnDetachingFrom((T)bindable);
            base.OnDetachingFrom(bindable);
        }

        protected virtual void OnDetachingFrom(T bindable)
        {
        }
    }

    // Effects draw nothing here: they are kept on the element and otherwise do nothing.
    public abstract class Effect
    {
        public string ResolveId { get; internal set; }
        public Element Element { get; internal set; }
        public bool IsAttached { get; internal set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetached()
        {
        }
    }

    public class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId)
        {
            ResolveId = effectId;
        }
    }
}
