namespace Valvonix.WheelPickerForms
{
	using Xamarin.Forms;

	/// <summary>How one wheel of a WheelPicker is sized, placed and shown.</summary>
	public class WheelDefinition : BindableObject
	{
		public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(WheelDefinition), GridLength.Star);
		public static readonly BindableProperty AlignmentProperty = BindableProperty.Create(nameof(Alignment), typeof(LayoutAlignment), typeof(WheelDefinition), LayoutAlignment.Center);
		public static readonly BindableProperty ItemAlignProperty = BindableProperty.Create(nameof(ItemAlign), typeof(LayoutAlignment), typeof(WheelDefinition), LayoutAlignment.Center);
		public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(WheelDefinition), -1d);
		public static readonly BindableProperty IsCircularProperty = BindableProperty.Create(nameof(IsCircular), typeof(bool), typeof(WheelDefinition), false);
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(WheelDefinition));

		/// <summary>Auto, star or absolute (dp).</summary>
		public GridLength Width
		{
			get => (GridLength)GetValue(WidthProperty);
			set => SetValue(WidthProperty, value);
		}

		/// <summary>Where the wheel sits in its column.</summary>
		public LayoutAlignment Alignment
		{
			get => (LayoutAlignment)GetValue(AlignmentProperty);
			set => SetValue(AlignmentProperty, value);
		}

		/// <summary>Where each item sits in the wheel.</summary>
		public LayoutAlignment ItemAlign
		{
			get => (LayoutAlignment)GetValue(ItemAlignProperty);
			set => SetValue(ItemAlignProperty, value);
		}

		/// <summary>Row height in dp; not above 0 fits the text size.</summary>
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
