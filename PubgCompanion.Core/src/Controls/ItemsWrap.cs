/*
 * Shows one view per item of a bound collection inside a wrap layout and treats a tapped item as
 * the selection. Setting ItemsSource rebuilds every child through SetItems. When the source is
 * exactly an ObservableCollection<T>, it is wrapped so that later adds, moves, removes, replaces
 * and resets patch the children in place through CollectionChanged. Each child comes from
 * ItemTemplate, is bound to its item, and gets a tap recognizer that runs ItemSelectedCommand,
 * which sets SelectedItem and so raises SelectedItemChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace PubgCompanion.Core.Controls
{
	public class ItemsWrap : WrapLayout
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
			nameof(ItemsSource),
			typeof(IEnumerable),
			typeof(ItemsWrap),
			propertyChanged: ItemsSourceChanged,
			defaultBindingMode: BindingMode.TwoWay
		);

		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
			nameof(SelectedItem),
			typeof(object),
			typeof(ItemsWrap),
			propertyChanged: OnSelectedItemChanged,
			defaultBindingMode: BindingMode.TwoWay
		);

		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
		   nameof(ItemTemplate),
		   typeof(DataTemplate),
		   typeof(ItemsWrap),
		   defaultBindingMode: BindingMode.TwoWay
	   );

		/// <summary>
		/// Built in the constructor and shared by the tap recognizer of every item view, with the
		/// tapped item as its parameter.
		/// </summary>
		protected readonly ICommand ItemSelectedCommand;

		public event EventHandler<SelectedItemChangedEventArgs> SelectedItemChanged;

		public IEnumerable ItemsSource
		{
			get => (IEnumerable)GetValue(ItemsSourceProperty);
			set
			{
				if (Equals(ItemsSource, value))
					return;

				SetValue(ItemsSourceProperty, value);
				OnPropertyChanged();
			}
		}

		public object SelectedItem
		{
			get => GetValue(SelectedItemProperty);
			set
			{
				// Tapping the item that is already selected stops here, so SelectedItemChanged is
				// not raised again.
				if (Equals(SelectedItem, value))
					return;

				SetValue(SelectedItemProperty, value);
				OnPropertyChanged();
			}
		}

		public DataTemplate ItemTemplate
		{
			get => (DataTemplate)GetValue(ItemTemplateProperty);
			set
			{
				if (Equals(ItemTemplate, value))
					return;

				SetValue(ItemTemplateProperty, value);
				OnPropertyChanged();
			}
		}

		private static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((ItemsWrap)bindable).SetItems();
		}

		private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var wrap = (ItemsWrap)bindable;

			if (newValue == oldValue)
				return;

			wrap.SetSelectedItem(newValue);
		}

		protected virtual void SetItems()
		{
			Children.Clear();

			if (ItemsSource == null)
			{
				ObservableSource = null;
				return;
			}

			var itemsType = ItemsSource.GetType();

			// Only a closed ObservableCollection<T> matches, so a derived collection class or any
			// other collection is shown once and not followed afterwards.
			if (itemsType.IsConstructedGenericType &&
			    itemsType.GetGenericTypeDefinition() == typeof(ObservableCollection<>))
			{
				// Builds the wrapper for the source's own element type and passes the source as
				// its inner collection; for example, ObservableCollection<string> gives
				// ObservableReadOnlyCollection<string>.
				var wrapper = Activator.CreateInstance(
					typeof(ObservableReadOnlyCollection<>).MakeGenericType(itemsType.GenericTypeArguments),
					new object[] {ItemsSource});

				ObservableSource = (IObservableReadOnlyCollection<object>)wrapper;
			}
			else
			{
				ObservableSource = null;
			}

			// The items already in the source get their views now, followed or not.
			foreach (var item in ItemsSource)
			{
				Children.Add(GetItemView(item));
			}
		}

		protected virtual View GetItemView(object item)
		{
			// A template whose content is not a View yields null instead of a child view.
			if (!(ItemTemplate.CreateContent() is View view))
			{
				return null;
			}

			view.BindingContext = item;

			var gesture = new TapGestureRecognizer()
			{
				Command = ItemSelectedCommand,
				CommandParameter = item
			};

			AddGesture(view, gesture);

			return view;
		}

		/// <summary>
		/// Adds the same recognizer to the view and, recursively, to each child of any nested
		/// Layout&lt;View&gt;, so a tap on an inner label of a templated item still selects that
		/// item.
		/// </summary>
		protected void AddGesture(View view, TapGestureRecognizer gesture)
		{
			view.GestureRecognizers.Add(gesture);

			if (!(view is Layout<View> layout))
				return;

			foreach (var v in layout.Children)
			{
				AddGesture(v, gesture);
			}
		}

		protected virtual void SetSelectedItem(object selectedItem)
		{
			SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(selectedItem));
		}

		private IObservableReadOnlyCollection<object> _observableSource;

		protected IObservableReadOnlyCollection<object> ObservableSource
		{
			get => _observableSource;
			set
			{
				// Skipping an equal value keeps the handler from being attached twice, and
				// detaching the old source first stops it from editing the children.
				if (Equals(_observableSource, value))
					return;

				if (_observableSource != null)
				{
					_observableSource.CollectionChanged -= CollectionChanged;
				}

				_observableSource = value;

				OnPropertyChanged(nameof(ObservableSource));

				if (_observableSource != null)
				{
					_observableSource.CollectionChanged += CollectionChanged;
				}
			}
		}

		private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// Views go in one after another from the starting index, so two items added at
					// index 3 become children 3 and 4.
					var newIndex = e.NewStartingIndex;

					foreach (var newItem in e.NewItems)
					{
						Children.Insert(newIndex++, GetItemView(newItem));
					}

					break;
				case NotifyCollectionChangedAction.Move:
					// The moved item already stands at its new index.
					var movedItem = ObservableSource[e.NewStartingIndex];
					// The old child is dropped and a fresh view is built for the item instead of
					// reusing the old one.
					Children.RemoveAt(e.OldStartingIndex);
					Children.Insert(e.NewStartingIndex, GetItemView(movedItem));
					break;
				case NotifyCollectionChangedAction.Remove:
					// Removes the child at the old index so that child positions keep matching
					// source positions.
					Children.RemoveAt(e.OldStartingIndex);
					break;
				case NotifyCollectionChangedAction.Replace:
					Children.RemoveAt(e.OldStartingIndex);
					Children.Insert(e.NewStartingIndex, GetItemView(ObservableSource[e.NewStartingIndex]));
					break;
				case NotifyCollectionChangedAction.Reset:
					// A reset carries no item list, so the children are rebuilt from the whole
					// current ItemsSource.
					Children.Clear();
					foreach (var item in ItemsSource)
					{
						Children.Add(GetItemView(item));
					}

					break;
				default:
					return;
			}
		}

		public ItemsWrap()
		{
			ItemSelectedCommand = new Command<object>((item) =>
			{
				SelectedItem = item;
			});
		}
	}

	/// <summary>
	/// Read-only face over an ObservableCollection&lt;T&gt;: the indexer, count and enumeration
	/// read the inner collection, and CollectionChanged handlers are attached to and removed from
	/// the inner collection itself, which lets ItemsWrap detach the same handler it attached.
	/// </summary>
	public class ObservableReadOnlyCollection<T> : IObservableReadOnlyCollection<T>
	{
		public ObservableCollection<T> Inner;

		public ObservableReadOnlyCollection(ObservableCollection<T> inner)
		{
			Inner = inner;
		}

		public T this[int i] => Inner[i];

		public int Count => Inner.Count;

		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add => Inner.CollectionChanged += value;
			remove => Inner.CollectionChanged -= value;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return Inner.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Inner.GetEnumerator();
		}
	}
}
