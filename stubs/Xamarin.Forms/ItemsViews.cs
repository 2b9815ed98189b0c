// Stand-in for Xamarin.Forms templates and item views: DataTemplate(Selector), cells, ListView, CollectionView; items are materialised (one cell/view per item, BindingContext = item).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Type type)
        {
            Type = type;
            LoadTemplate = () => Activator.CreateInstance(type);
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            LoadTemplate = loadTemplate;
        }

        internal Type Type { get; }
        public Func<object> LoadTemplate { get; set; }

        public object CreateContent()
        {
            if (this is DataTemplateSelector)
                throw new NotSupportedException("Cannot create content from a DataTemplateSelector");
            // A template whose LoadTemplate is null gives null in this stub, unlike Xamarin.Forms,
            // which throws InvalidOperationException.
            return LoadTemplate?.Invoke();
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var template = OnSelectTemplate(item, container);
            if (template is DataTemplateSelector)
                throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return template;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    internal static class Templates
    {
        // Creates the content for one item and gives it the item as BindingContext.
        public static object Create(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, container);
            var content = template?.CreateContent();
            if (content is BindableObject bindable)
                bindable.BindingContext = item;
            return content;
        }
    }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);

        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }

        public event EventHandler Tapped;

        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);

        internal void SendTapped() => OnTapped();
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View _view;

        public View View
        {
            get => _view;
            set
            {
                if (_view == value)
                    return;
                RemoveLogicalChild(_view);
                _view = value;
                AddLogicalChild(value);
                OnPropertyChanged();
            }
        }
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextCell), null);
        public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(TextCell), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
    }

    public enum SeparatorVisibility { Default, None }

    public enum ListViewCachingStrategy { RetainElement = 0, RecycleElement = 1, RecycleElementAndDataTemplate = 3 }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    // Keeps one materialised element per item of an IEnumerable, rebuilt on source change and INotifyCollectionChanged.
    internal sealed class ItemsTracker<T> where T : Element
    {
        readonly Element _owner;
        readonly Func<object, T> _create;
        readonly List<T> _items = new List<T>();
        readonly List<object> _sourceItems = new List<object>();
        IEnumerable _source;

        public ItemsTracker(Element owner, Func<object, T> create)
        {
            _owner = owner;
            _create = create;
        }

        public IReadOnlyList<T> Items => _items.AsReadOnly();
        public IReadOnlyList<object> SourceItems => _sourceItems.AsReadOnly();

        public void SetSource(IEnumerable source)
        {
            if (_source is INotifyCollectionChanged oldNotify)
                oldNotify.CollectionChanged -= OnCollectionChanged;
            _source = source;
            if (_source is INotifyCollectionChanged newNotify)
                newNotify.CollectionChanged += OnCollectionChanged;
            Rebuild();
        }

        /// <summary>
        /// Here any collection change, whatever its Action, rebuilds every element, so all items
        /// get new elements. Xamarin.Forms applies adds, removes and moves to its templated items
        /// one by one and keeps the rest.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        public void Rebuild()
        {
            foreach (var item in _items)
                _owner.RemoveLogicalChild(item);
            _items.Clear();
            _sourceItems.Clear();
            if (_source == null)
                return;
            foreach (var item in _source.Cast<object>().ToList())
            {
                var element = _create(item);
                _sourceItems.Add(item);
                _items.Add(element);
                if (element != null)
                    _owner.AddLogicalChild(element);
            }
        }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b)._tracker.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b)._tracker.Rebuild());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) =>
            {
                var list = (ListView)b;
                list.ItemSelected?.Invoke(list, new SelectedItemChangedEventArgs(n, n == null ? -1 : list._tracker.SourceItems.ToList().IndexOf(n)));
            });
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null);
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(ListView), null);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);

        readonly ItemsTracker<Cell> _tracker;

        public ListView() : this(ListViewCachingStrategy.RetainElement)
        {
        }

        public ListView(ListViewCachingStrategy cachingStrategy)
        {
            CachingStrategy = cachingStrategy;
            _tracker = new ItemsTracker<Cell>(this, CreateCell);
        }

        public ListViewCachingStrategy CachingStrategy { get; }

        // The cells a user would see: one per item of ItemsSource, made from ItemTemplate with the item as BindingContext.
        public IReadOnlyList<Cell> TemplatedItems => _tracker.Items;

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        Cell CreateCell(object item)
        {
            var content = ItemTemplate == null ? null : Templates.Create(ItemTemplate, item, this);
            // A template that produces a View is wrapped in a ViewCell in this stub, whereas a
            // Xamarin.Forms ListView template has to produce a Cell.
            if (content is Cell cell)
                return cell;
            if (content is View view)
                return new ViewCell { View = view, BindingContext = item };
            return new TextCell { Text = item?.ToString(), BindingContext = item };
        }

        // What the platform does when the user taps row `index`: select it, raise ItemSelected/ItemTapped and the cell's Tapped.
        public void NotifyRowTapped(int index)
        {
            var items = _tracker.SourceItems;
            if (index < 0 || index >= items.Count)
                throw new ArgumentOutOfRangeException(nameof(index));
            var item = items[index];
            var cell = _tracker.Items[index];
            if (cell != null && !cell.IsEnabled)
                return;
            Device.UserInput(() =>
            {
                SetValueFromRenderer(SelectedItemProperty, item);
                // Group is always null here because this stub has no grouping. Xamarin.Forms
                // passes the tapped item's group when the list is grouped.
                ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
                cell?.SendTapped();
            });
        }

        public void BeginRefresh() => SetValueFromRenderer(IsRefreshingProperty, true);

        public void EndRefresh() => SetValueFromRenderer(IsRefreshingProperty, false);
    }

    public enum ItemsLayoutOrientation { Vertical, Horizontal }

    public enum SelectionMode { None, Single, Multiple }

    public interface IItemsLayout
    {
    }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout(ItemsLayoutOrientation orientation)
        {
            Orientation = orientation;
        }

        public ItemsLayoutOrientation Orientation { get; }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);

        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }

        public double ItemSpacing { get; set; }
    }

    public class GridItemsLayout : ItemsLayout
    {
        public GridItemsLayout(ItemsLayoutOrientation orientation) : this(1, orientation)
        {
        }

        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation)
        {
            Span = span;
        }

        /// <summary>
        /// Span accepts any value in this stub, unlike Xamarin.Forms, whose Span rejects values
        /// below 1.
        /// </summary>
        public int Span { get; set; }
        public double HorizontalItemSpacing { get; set; }
        public double VerticalItemSpacing { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection)
        {
            PreviousSelection = previousSelection;
            CurrentSelection = currentSelection;
        }

        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b)._tracker.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b)._tracker.Rebuild());
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.Create(nameof(EmptyView), typeof(object), typeof(ItemsView), null);
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(ItemsView), LinearItemsLayout.Vertical);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);

        readonly ItemsTracker<View> _tracker;

        protected ItemsView()
        {
            _tracker = new ItemsTracker<View>(this, CreateItemView);
        }

        // The views a user would see: one per item of ItemsSource, made from ItemTemplate with the item as BindingContext.
        public IReadOnlyList<View> TemplatedItems => _tracker.Items;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        View CreateItemView(object item)
        {
            var content = ItemTemplate == null ? null : Templates.Create(ItemTemplate, item, this);
            return content as View ?? new Label { Text = item?.ToString(), BindingContext = item };
        }
    }

    public class SelectableItemsView : ItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SelectableItemsView), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SelectableItemsView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SelectableItemsView)b).OnSelectedItemChanged(o, n));

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        void OnSelectedItemChanged(object oldValue, object newValue)
        {
            var previous = oldValue == null ? new object[0] : new[] { oldValue };
            var current = newValue == null ? new object[0] : new[] { newValue };
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(previous, current));
        }
    }

    public class CollectionView : SelectableItemsView
    {
    }
}
