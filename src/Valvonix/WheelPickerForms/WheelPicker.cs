/*
 * Holds the Forms-side settings of a wheel picker as bindable properties and exposes them per
 * wheel. Spin changes no selection itself: it only raises PropertyRequest with the wheel and item,
 * so its effect depends on whoever handles that event. The Get methods turn WheelDefinitions into
 * parallel lists, one entry per wheel.
 */
namespace Valvonix.WheelPickerForms
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Input;
	using Valvonix.WheelPickerCore;
	using Xamarin.Forms;

	/// <summary>
	/// Carries the same wheel and item data as WheelChangedEventArgs, under its own type for
	/// PropertyRequest.
	/// </summary>
	public class PropertyRequestEventArgs : WheelChangedEventArgs
	{
		public PropertyRequestEventArgs(int wheelIndex, int itemIndex) : base(wheelIndex, itemIndex)
		{
		}
	}

	public class WheelPicker : View
	{
		public static readonly BindableProperty ItemsSourceSimpleProperty = BindableProperty.Create(nameof(ItemsSourceSimple), typeof(IList), typeof(WheelPicker));
		public static readonly BindableProperty ItemsSourceMultiProperty = BindableProperty.Create(nameof(ItemsSourceMulti), typeof(IList<IList>), typeof(WheelPicker));
		public static readonly BindableProperty WheelDefinitionsProperty = BindableProperty.Create(nameof(WheelDefinitions), typeof(IList<WheelDefinition>), typeof(WheelPicker));
		/// <summary>
		/// Binds two-way by default, so a value written back to this property reaches the bound
		/// source.
		/// </summary>
		public static readonly BindableProperty SelectedItemsIndexProperty = BindableProperty.Create(nameof(SelectedItemsIndex), typeof(IList<int>), typeof(WheelPicker), null, BindingMode.TwoWay);
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(WheelPicker));
		public static readonly BindableProperty HorizontalSpaceBetweenWheelsProperty = BindableProperty.Create(nameof(HorizontalSpaceBetweenWheels), typeof(double), typeof(WheelPicker), 0d);
		public static readonly BindableProperty SelectionLinesColorProperty = BindableProperty.Create(nameof(SelectionLinesColor), typeof(Color), typeof(WheelPicker), Color.Default);
		public static readonly BindableProperty ItemTextColorProperty = BindableProperty.Create(nameof(ItemTextColor), typeof(Color), typeof(WheelPicker), Color.Default);
		public static readonly BindableProperty ItemTextSelectedColorProperty = BindableProperty.Create(nameof(ItemTextSelectedColor), typeof(Color), typeof(WheelPicker), Color.Default);
		public static readonly BindableProperty ItemTextFontProperty = BindableProperty.Create(nameof(ItemTextFont), typeof(Font), typeof(WheelPicker), Font.Default);

		public IList ItemsSourceSimple
		{
			get => (IList)GetValue(ItemsSourceSimpleProperty);
			set => SetValue(ItemsSourceSimpleProperty, value);
		}

		public IList<IList> ItemsSourceMulti
		{
			get => (IList<IList>)GetValue(ItemsSourceMultiProperty);
			set => SetValue(ItemsSourceMultiProperty, value);
		}

		public IList<WheelDefinition> WheelDefinitions
		{
			get => (IList<WheelDefinition>)GetValue(WheelDefinitionsProperty);
			set => SetValue(WheelDefinitionsProperty, value);
		}

		public IList<int> SelectedItemsIndex
		{
			get => (IList<int>)GetValue(SelectedItemsIndexProperty);
			set => SetValue(SelectedItemsIndexProperty, value);
		}

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		// In dp.
		public double HorizontalSpaceBetweenWheels
		{
			get => (double)GetValue(HorizontalSpaceBetweenWheelsProperty);
			set => SetValue(HorizontalSpaceBetweenWheelsProperty, value);
		}

		public Color SelectionLinesColor
		{
			get => (Color)GetValue(SelectionLinesColorProperty);
			set => SetValue(SelectionLinesColorProperty, value);
		}

		public Color ItemTextColor
		{
			get => (Color)GetValue(ItemTextColorProperty);
			set => SetValue(ItemTextColorProperty, value);
		}

		public Color ItemTextSelectedColor
		{
			get => (Color)GetValue(ItemTextSelectedColorProperty);
			set => SetValue(ItemTextSelectedColorProperty, value);
		}

		public Font ItemTextFont
		{
			get => (Font)GetValue(ItemTextFontProperty);
			set => SetValue(ItemTextFontProperty, value);
		}

		public event EventHandler<WheelChangedEventArgs> SelectedItemIndexChanged;

		public event EventHandler<PropertyRequestEventArgs> PropertyRequest;

		public void Spin(int wheelIndex, int itemIndex)
		{
			// With no handler attached nothing happens, and SelectedItemsIndex stays as it was.
			PropertyRequest?.Invoke(this, new PropertyRequestEventArgs(wheelIndex, itemIndex));
		}

		public void OnSelectedItemsIndexChanged(WheelChangedEventArgs e)
		{
			// Raises the event with the arguments as given; it neither updates SelectedItemsIndex
			// nor runs Command.
			SelectedItemIndexChanged?.Invoke(this, e);
		}

		public List<LayoutAlignment> GetItemAligns() => PerWheel(d => d.ItemAlign);

		public List<GridLength> GetItemWidths() => PerWheel(d => d.Width);

		public List<LayoutAlignment> GetAlignments() => PerWheel(d => d.Alignment);

		public List<double> GetItemHeights() => PerWheel(d => d.ItemHeight);

		public List<bool> GetIsWheelCircular() => PerWheel(d => d.IsCircular);

		public List<DataTemplate> GetItemsTemplates() => PerWheel(d => d.ItemTemplate);

		/// <summary>
		/// Returns null when WheelDefinitions is null, and otherwise a new list with one entry per
		/// definition in the same order, so two definitions give two-element lists.
		/// </summary>
		private List<T> PerWheel<T>(Func<WheelDefinition, T> value) => WheelDefinitions?.Select(value).ToList();
	}
}
