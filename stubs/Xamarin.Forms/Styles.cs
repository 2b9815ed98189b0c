// Stand-in for Xamarin.Forms styles, triggers and resources: Style/Setter (BasedOn), DataTrigger, MultiTrigger with BindingCondition (setters applied and removed as conditions change), ResourceDictionary.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal void Apply(BindableObject target, bool fromStyle, object owner)
        {
            if (Property == null)
                return;
            // The same binding instance goes to every target, and a property that is already set
            // keeps its value. Xamarin.Forms instead applies a clone of the binding at style
            // priority.
            if (Value is BindingBase binding)
            {
                if (!target.IsSet(Property))
                    target.SetBinding(Property, binding);
                return;
            }
            target.SetLayerValue(Property, Value, fromStyle, owner);
        }

        internal void Unapply(BindableObject target, bool fromStyle, object owner)
        {
            if (Property == null)
                return;
            if (Value is BindingBase)
            {
                target.RemoveBinding(Property);
                return;
            }
            target.ClearLayerValue(Property, fromStyle, owner);
        }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType)
        {
            TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));
        }

        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();

        IEnumerable<Style> Chain()
        {
            var chain = new List<Style>();
            for (var s = this; s != null; s = s.BasedOn)
                chain.Insert(0, s);
            return chain;
        }

        internal void Apply(BindableObject target)
        {
            if (!TargetType.IsInstanceOfType(target))
                System.Diagnostics.Debug.WriteLine($"Styles: Style TargetType {TargetType.FullName} is not compatible with element target type {target.GetType().FullName}");
            foreach (var style in Chain())
            {
                foreach (var setter in style.Setters)
                    setter.Apply(target, true, this);
                foreach (IAttachedObject trigger in style.Triggers)
                    trigger.AttachTo(target);
            }
        }

        internal void Unapply(BindableObject target)
        {
            foreach (var style in Chain().Reverse())
            {
                foreach (IAttachedObject trigger in style.Triggers)
                    trigger.DetachFrom(target);
                foreach (var setter in style.Setters)
                    setter.Unapply(target, true, this);
            }
        }
    }

    public abstract class Condition
    {
        readonly ConditionalWeakTable<BindableObject, Action> _handlers = new ConditionalWeakTable<BindableObject, Action>();

        internal void Attach(BindableObject target, Action changed)
        {
            _handlers.AddOrUpdate(target, changed);
            OnAttached(target);
        }

        internal void Detach(BindableObject target)
        {
            OnDetached(target);
            _handlers.Remove(target);
        }

        internal void Changed(BindableObject target)
        {
            if (_handlers.TryGetValue(target, out var handler))
                handler();
        }

        internal abstract void OnAttached(BindableObject target);
        internal abstract void OnDetached(BindableObject target);
        internal abstract bool IsMet(BindableObject target);
    }

    public sealed class BindingCondition : Condition
    {
        readonly BindableProperty _boundProperty;

        public BindingCondition()
        {
            _boundProperty = BindableProperty.CreateAttached("Bound", typeof(object), typeof(BindingCondition), null,
                propertyChanged: (b, o, n) => Changed(b));
        }

        /// <summary>
        /// Binding and Value can still be changed after the condition is attached in this stub.
        /// Xamarin.Forms throws InvalidOperationException once the condition has been applied.
        /// </summary>
        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override void OnAttached(BindableObject target)
        {
            if (Binding != null)
                target.SetBinding(_boundProperty, Binding);
        }

        internal override void OnDetached(BindableObject target)
        {
            target.RemoveBinding(_boundProperty);
            target.ClearValue(_boundProperty);
        }

        internal override bool IsMet(BindableObject target) => TypeConversion.AreEqual(Value, target.GetValue(_boundProperty));
    }

    public abstract class TriggerBase : BindableObject, IAttachedObject
    {
        sealed class State
        {
            public bool Active;
        }

        readonly ConditionalWeakTable<BindableObject, State> _states = new ConditionalWeakTable<BindableObject, State>();

        internal TriggerBase(Type targetType)
        {
            TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));
        }

        public Type TargetType { get; }

        internal abstract IEnumerable<Condition> TriggerConditions { get; }
        internal abstract IList<Setter> TriggerSetters { get; }

        void IAttachedObject.AttachTo(BindableObject bindable)
        {
            if (!TargetType.IsInstanceOfType(bindable))
                throw new InvalidOperationException($"bindable not an instance of AssociatedType {TargetType.FullName}");
            var state = new State();
            _states.AddOrUpdate(bindable, state);
            foreach (var condition in TriggerConditions.ToList())
                condition.Attach(bindable, () => Evaluate(bindable));
            Evaluate(bindable);
        }

        void IAttachedObject.DetachFrom(BindableObject bindable)
        {
            foreach (var condition in TriggerConditions.ToList())
                condition.Detach(bindable);
            if (_states.TryGetValue(bindable, out var state) && state.Active)
            {
                foreach (var setter in TriggerSetters)
                    setter.Unapply(bindable, false, state);
            }
            _states.Remove(bindable);
        }

        void Evaluate(BindableObject bindable)
        {
            if (!_states.TryGetValue(bindable, out var state))
                return;
            var conditions = TriggerConditions.ToList();
            var met = conditions.Count > 0 && conditions.All(c => c.IsMet(bindable));
            if (met == state.Active)
                return;
            state.Active = met;
            foreach (var setter in TriggerSetters)
            {
                if (met)
                    setter.Apply(bindable, false, state);
                else
                    setter.Unapply(bindable, false, state);
            }
        }
    }

    [ContentProperty("Setters")]
    public sealed class DataTrigger : TriggerBase
    {
        readonly BindingCondition _condition = new BindingCondition();

        public DataTrigger(Type targetType) : base(targetType)
        {
        }

        public BindingBase Binding { get => _condition.Binding; set => _condition.Binding = value; }
        public object Value { get => _condition.Value; set => _condition.Value = value; }

        public IList<Setter> Setters { get; } = new List<Setter>();

        internal override IEnumerable<Condition> TriggerConditions => new[] { _condition };
        internal override IList<Setter> TriggerSetters => Setters;
    }

    [ContentProperty("Setters")]
    public sealed class MultiTrigger : TriggerBase
    {
        public MultiTrigger(Type targetType) : base(targetType)
        {
        }

        public IList<Condition> Conditions { get; } = new List<Condition>();
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal override IEnumerable<Condition> TriggerConditions => Conditions;
        internal override IList<Setter> TriggerSetters => Setters;
    }

    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> _inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> _merged = new ObservableCollection<ResourceDictionary>();

        public ICollection<ResourceDictionary> MergedDictionaries => _merged;

        public object this[string index]
        {
            get
            {
                if (TryGetValue(index, out var value))
                    return value;
                throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            }
            // Setting a value raises no change notification in this stub, so dynamic resource
            // users are not updated as they are in Xamarin.Forms.
            set => _inner[index] = value;
        }

        public int Count => _inner.Count;
        public ICollection<string> Keys => _inner.Keys;
        public ICollection<object> Values => _inner.Values;
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;

        public void Add(string key, object value)
        {
            if (_inner.ContainsKey(key))
                throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            _inner.Add(key, value);
        }

        public void Add(Style style) => Add(style.TargetType.FullName, style);

        public void Add(ResourceDictionary mergedResourceDictionary) => _merged.Add(mergedResourceDictionary);

        public bool ContainsKey(string key) => _inner.ContainsKey(key);

        public bool Remove(string key) => _inner.Remove(key);

        public void Clear() => _inner.Clear();

        public bool TryGetValue(string key, out object value)
        {
            if (key != null && _inner.TryGetValue(key, out value))
                return true;
            foreach (var merged in _merged.Reverse())
            {
                if (merged.TryGetValue(key, out value))
                    return true;
            }
            value = null;
            return false;
        }

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_inner).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)_inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_inner).Remove(item);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _inner.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
