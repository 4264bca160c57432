namespace Valvonix.WheelPickerCore
{
	using System;
	using Android.Content;
	using Android.Graphics;
	using Android.Views;

	public class WheelChangedEventArgs : EventArgs
	{
		public WheelChangedEventArgs(int wheelIndex, int itemIndex)
		{
			WheelIndex = wheelIndex;
			ItemIndex = itemIndex;
		}

		public int WheelIndex { get; }
		public int ItemIndex { get; }
	}

	public delegate void MeasureItem(View view, bool invalidate);

	// view is the one the row had before, or null; rect is the row in pixels.
	public delegate View ItemFactoryDelegate(Context context, int wheelIndex, int itemIndex, View view, bool expanding, object item, Rect rect, MeasureItem measureItem);
}
