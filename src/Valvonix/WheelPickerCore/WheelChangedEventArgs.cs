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

	/// <summary>Measures and lays out a row's view at its row; invalidate asks for a new drawing.</summary>
	public delegate void MeasureItem(View view, bool invalidate);

	/// <summary>
	/// Makes the view for one visible row of a templated wheel. view is the one this row had
	/// before, or null; rect is the row in pixels. A null result leaves the row empty.
	/// </summary>
	public delegate View ItemFactoryDelegate(Context context, int wheelIndex, int itemIndex, View view, bool expanding, object item, Rect rect, MeasureItem measureItem);
}
