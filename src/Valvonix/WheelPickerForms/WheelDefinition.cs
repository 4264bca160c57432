/*
 * Holds the settings of one wheel as bindable properties, read back through the Get methods of the
 * Forms WheelPicker in the order of its WheelDefinitions. A definition left untouched reads as a
 * star width, a centred wheel and items, ItemHeight -1, not circular and no template, since these
 * are the defaults given to BindableProperty.Create.
 */
namespace Valvonix.WheelPickerForms
{
	using Xamarin.Forms;

	public class WheelDefinition : BindableObject
	{
		public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(WheelDefinition), GridLength.Star);
		public static readonly BindableProperty AlignmentProperty = BindableProperty.Create(nameof(Alignment), typeof(LayoutAlignment), typeof(WheelDefinition), LayoutAlignment.Center);
		public static readonly BindableProperty ItemAlignProperty = BindableProperty.Create(nameof(ItemAlign), typeof(LayoutAlignment), typeof(WheelDefinition), LayoutAlignment.Center);
		/// <summary>
		/// The default of -1 counts as not above 0.
		/// </summary>
		public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(WheelDefinition), -1d);
		public static readonly BindableProperty IsCircularProperty = BindableProperty.Create(nameof(IsCircular), typeof(bool), typeof(WheelDefinition), false);
		/// <summary>
		/// No default value is given, so ItemTemplate reads null until it is set.
		/// </summary>
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(WheelDefinition));

		// Auto, star or absolute (dp).
		public GridLength Width
		{
			get => (GridLength)GetValue(WidthProperty);
			set => SetValue(WidthProperty, value);
		}

		// Where the wheel sits in its column.
		public LayoutAlignment Alignment
		{
			get => (LayoutAlignment)GetValue(AlignmentProperty);
			set => SetValue(AlignmentProperty, value);
		}

		public LayoutAlignment ItemAlign
		{
			get => (LayoutAlignment)GetValue(ItemAlignProperty);
			set => SetValue(ItemAlignProperty, value);
		}

		// In dp; not above 0 fits the text size.
		public double ItemHeight
		{
			get => (double)GetValue(ItemHeightProperty);
			set => SetValue(ItemHeightProperty, value);
		}

		public bool IsCircular
		{
			get => (bool)GetValue(IsCircularProperty);
			set => SetValue(IsCircularProperty, value);
		}

		public DataTemplate ItemTemplate
		{
			get => (DataTemplate)GetValue(ItemTemplateProperty);
			set => SetValue(ItemTemplateProperty, value);
		}
	}
}
