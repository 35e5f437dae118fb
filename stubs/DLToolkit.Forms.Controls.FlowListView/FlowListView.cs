// Stand-in for DLToolkit's FlowListView: a ListView that lays FlowItemsSource out in rows of
// FlowColumnTemplate views (columns from FlowColumnMinWidth and the width), grouped under
// GroupHeaderTemplate when grouping is on, each group's Key being the original group.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public enum FlowColumnExpand
    {
        /// <summary>A short last row widens its views to fill the row.</summary>
        Proportional,
        /// <summary>A short last row widens only its first view to fill the row.</summary>
        ProportionalFirst
    }

    public class FlowListView : ListView
    {
        /// <summary>The width of the phone screen the host shows, used until the list has a width.</summary>
        private const double ScreenWidth = 360d;

        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(
            nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView), null,
            propertyChanged: (b, o, n) => ((FlowListView)b).OnFlowItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty FlowColumnTemplateProperty = BindableProperty.Create(
            nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null,
            propertyChanged: (b, o, n) => ((FlowListView)b).Relayout());

        public static readonly BindableProperty FlowColumnExpandProperty = BindableProperty.Create(
            nameof(FlowColumnExpand), typeof(FlowColumnExpand), typeof(FlowListView), Controls.FlowColumnExpand.Proportional,
            propertyChanged: (b, o, n) => ((FlowListView)b).Relayout());

        public static readonly BindableProperty FlowColumnMinWidthProperty = BindableProperty.Create(
            nameof(FlowColumnMinWidth), typeof(double), typeof(FlowListView), 50d,
            propertyChanged: (b, o, n) => ((FlowListView)b).Relayout());

        private int _columns;

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() => new FlowRowCell());
        }

        /// <summary>The real control needs this call to be linked in; here there is nothing to set up.</summary>
        public static void Init()
        {
        }

        public IEnumerable FlowItemsSource
        {
            get => (IEnumerable)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        public FlowColumnExpand FlowColumnExpand
        {
            get => (FlowColumnExpand)GetValue(FlowColumnExpandProperty);
            set => SetValue(FlowColumnExpandProperty, value);
        }

        public double FlowColumnMinWidth
        {
            get => (double)GetValue(FlowColumnMinWidthProperty);
            set => SetValue(FlowColumnMinWidthProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsGroupingEnabledProperty.PropertyName)
                Relayout();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (ColumnCount() != _columns)
                Relayout();
        }

        private void OnFlowItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnFlowItemsCollectionChanged;
            if (newSource is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnFlowItemsCollectionChanged;
            Relayout();
        }

        private void OnFlowItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Relayout();
        }

        private int ColumnCount()
        {
            var width = Width > 0 ? Width : ScreenWidth;
            var minWidth = FlowColumnMinWidth;
            if (minWidth <= 0)
                return 1;
            return Math.Max(1, (int)Math.Floor(width / minWidth));
        }

        private void Relayout()
        {
            _columns = ColumnCount();
            var source = FlowItemsSource;
            if (source == null)
            {
                ItemsSource = null;
                return;
            }

            if (IsGroupingEnabled)
                ItemsSource = source.Cast<object>()
                    .Select(group => new FlowGroup(group, Rows(group as IEnumerable)))
                    .ToList();
            else
                ItemsSource = Rows(source);
        }

        private List<FlowRow> Rows(IEnumerable items)
        {
            var rows = new List<FlowRow>();
            if (items == null)
                return rows;
            var all = items.Cast<object>().ToList();
            for (var start = 0; start < all.Count; start += _columns)
                rows.Add(new FlowRow(all.Skip(start).Take(_columns).ToList(), _columns, FlowColumnExpand, FlowColumnTemplate));
            return rows;
        }
    }

    /// <summary>One group of rows; the group header binds to Key, the group as the page gave it.</summary>
    internal sealed class FlowGroup : List<FlowRow>
    {
        public FlowGroup(object key, IEnumerable<FlowRow> rows)
            : base(rows)
        {
            Key = key;
        }

        public object Key { get; }
    }

    /// <summary>The items of one row and how to lay them out.</summary>
    internal sealed class FlowRow
    {
        private readonly IList<object> _items;
        private readonly int _columns;
        private readonly FlowColumnExpand _expand;
        private readonly DataTemplate _template;

        public FlowRow(IList<object> items, int columns, FlowColumnExpand expand, DataTemplate template)
        {
            _items = items;
            _columns = columns;
            _expand = expand;
            _template = template;
        }

        public View CreateView()
        {
            var grid = new Grid { ColumnSpacing = 0d, RowSpacing = 0d };
            var columns = _expand == FlowColumnExpand.Proportional ? _items.Count : _columns;
            for (var i = 0; i < columns; i++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });

            var column = 0;
            for (var i = 0; i < _items.Count; i++)
            {
                var view = CreateColumnView(_items[i]);
                // ProportionalFirst: the first view takes the columns a short row leaves free.
                var span = i == 0 ? columns - _items.Count + 1 : 1;
                if (view != null)
                {
                    Grid.SetColumn(view, column);
                    Grid.SetColumnSpan(view, span);
                    grid.Children.Add(view);
                }
                column += span;
            }
            return grid;
        }

        private View CreateColumnView(object item)
        {
            var content = _template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view != null)
                view.BindingContext = item;
            return view;
        }
    }

    /// <summary>The cell of one row: a grid with one column view per item.</summary>
    internal sealed class FlowRowCell : ViewCell
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            View = (BindingContext as FlowRow)?.CreateView();
        }
    }
}
