/*
 * Draws and drives a picker of several wheels as one Android view, where each wheel is a list of
 * items with a selected index. Layout, drawing and touch all rebuild the same row rectangles
 * through Rows, which combines ColumnWidths, RowHeight and the alignments of each wheel. Per-wheel
 * settings are optional lists read through At, so a missing or short list falls back to a default.
 * A selection from Spin or a finished drag passes through Wrap, then OnSelected raises the event,
 * then the command, then asks for layout and drawing. OnLayout gets each templated row's view from
 * its factory, and OnDraw draws the views cached there.
 */
namespace Valvonix
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Windows.Input;
	using Android.Content;
	using Android.Graphics;
	using Android.Views;
	using Valvonix.WheelPickerCore;
	using GridLength = Xamarin.Forms.GridLength;
	using LayoutAlignment = Xamarin.Forms.LayoutAlignment;

	/// <summary>Native wheel picker: wheels side by side, each showing VisibleRows rows around its selected item.</summary>
	public class WheelPicker : View
	{
		/// <summary>
		/// Odd, so the selected row sits in the middle and rows run from -2 to 2 around it.
		/// </summary>
		public const int VisibleRows = 5;

		private List<List<object>> items = new List<List<object>>();
		private List<int> selected = new List<int>();
		private IList<GridLength> itemWidths;
		private IList<LayoutAlignment> alignments, itemAligns;
		private IList<double> itemHeights;
		private IList<bool> isWheelCircular;
		private IList<ItemFactoryDelegate> itemsSimpleTemplates;
		// The view each templated row had at the last layout.
		private readonly Dictionary<(int Wheel, int Row), View> rowViews = new Dictionary<(int Wheel, int Row), View>();
		private float horizontalSpaceBetweenWheels, itemTextSize;
		private Color selectionLinesColor = Color.Black, itemTextColor = Color.Gray, itemTextSelectedColor = Color.Black;
		private Typeface itemTextTypeface;
		/// <summary>
		/// touchWheel is -1 while no drag is in progress; touchStartY and touchStartItem keep where
		/// the press began, so each move is measured from the press and not from the previous move.
		/// </summary>
		private int touchWheel = -1, touchStartItem;
		private float touchStartY;

		public WheelPicker(Context context) : base(context)
		{
			itemTextSize = (float)DpToPx(14);
		}

		public event EventHandler<WheelChangedEventArgs> SelectedItemIndexChanged;

		public ICommand SelectedItemIndexChangedCommand { get; set; }

		public bool EnableTrace { get; set; }

		public int WheelsCount => items.Count;

		public IEnumerable ItemsSourceSimple
		{
			set => SetItems(value == null ? null : new[] { value });
		}

		public IEnumerable<IEnumerable> ItemsSourceMulti
		{
			set => SetItems(value);
		}

		// A new list each time.
		public IList<int> SelectedItemsIndex
		{
			get => new List<int>(selected);
			set
			{
				// Stored before SetItems so that it keeps these indexes: entries past the last
				// wheel are dropped, missing ones become 0, and each is wrapped or clamped to its
				// wheel.
				selected = value.ToList();
				SetItems(items);
			}
		}

		public IList<GridLength> ItemWidths
		{
			get => itemWidths;
			set { itemWidths = value; Refresh(); }
		}

		public IList<LayoutAlignment> Alignments
		{
			get => alignments;
			set { alignments = value; Refresh(); }
		}

		public IList<LayoutAlignment> ItemAligns
		{
			get => itemAligns;
			set { itemAligns = value; Refresh(); }
		}

		// In dp; not above 0 fits ItemTextSize.
		public IList<double> ItemHeights
		{
			get => itemHeights;
			set { itemHeights = value; Refresh(); }
		}

		public IList<bool> IsWheelCircular
		{
			get => isWheelCircular;
			set { isWheelCircular = value; Refresh(); }
		}

		// Null for a wheel that shows text.
		public IList<ItemFactoryDelegate> ItemsSimpleTemplates
		{
			get => itemsSimpleTemplates;
			set
			{
				rowViews.Clear();
				itemsSimpleTemplates = value;
				Refresh();
			}
		}

		// In pixels, as is ItemTextSize.
		public float HorizontalSpaceBetweenWheels
		{
			get => horizontalSpaceBetweenWheels;
			set { horizontalSpaceBetweenWheels = value; Refresh(); }
		}

		public Color SelectionLinesColor
		{
			get => selectionLinesColor;
			set { selectionLinesColor = value; Refresh(); }
		}

		public Color ItemTextColor
		{
			get => itemTextColor;
			set { itemTextColor = value; Refresh(); }
		}

		public Color ItemTextSelectedColor
		{
			get => itemTextSelectedColor;
			set { itemTextSelectedColor = value; Refresh(); }
		}

		public float ItemTextSize
		{
			get => itemTextSize;
			set { itemTextSize = value; Refresh(); }
		}

		public Typeface ItemTextTypeface
		{
			get => itemTextTypeface;
			set { itemTextTypeface = value; Refresh(); }
		}

		public double DpToPx(float dp) => dp * Context.Resources.DisplayMetrics.Density;

		public void Spin(int wheelIndex, int itemIndex)
		{
			// Raises the change even when the wrapped index equals the current one; Spin(0, 7) on
			// a circular 5-item wheel selects 2, and on a non-circular one it selects 4.
			selected[wheelIndex] = Wrap(wheelIndex, itemIndex);
			OnSelected(wheelIndex);
		}

		private void OnSelected(int wheelIndex)
		{
			if (EnableTrace)
				Trace.WriteLine($"WheelPicker: wheel {wheelIndex} selected item {selected[wheelIndex]}");
			// Handlers see the event before the command runs, and the command runs only when
			// CanExecute returns true.
			var args = new WheelChangedEventArgs(wheelIndex, selected[wheelIndex]);
			SelectedItemIndexChanged?.Invoke(this, args);
			if (SelectedItemIndexChangedCommand?.CanExecute(args) == true)
				SelectedItemIndexChangedCommand.Execute(args);
			Refresh();
		}

		private int Wrap(int wheelIndex, int itemIndex)
		{
			var count = items[wheelIndex].Count;
			// Circular wheels take the index modulo count, negatives included: -1 on 5 items gives
			// (-1 % 5 + 5) % 5 = 4. Other wheels, and empty circular ones, clamp to 0..count-1,
			// which gives 0 for an empty wheel.
			return At(isWheelCircular, wheelIndex, false) && count > 0 ? (itemIndex % count + count) % count : Math.Max(0, Math.Min(itemIndex, count - 1));
		}

		private void SetItems(IEnumerable<IEnumerable> wheels)
		{
			// A null source gives no wheels and a null wheel an empty one; ToList copies the
			// items, so later changes to a source are not seen.
			items = (wheels ?? new IEnumerable[0]).Select(w => w?.Cast<object>().ToList() ?? new List<object>()).ToList();
			// Old selections are matched by wheel position, so new items keep each wheel's index
			// where it still fits.
			selected = items.Select((_, w) => Wrap(w, w < selected.Count ? selected[w] : 0)).ToList();
			Refresh();
		}

		private void Refresh()
		{
			RequestLayout();
			Invalidate();
		}

		private static T At<T>(IList<T> list, int index, T fallback) => list != null && index < list.Count ? list[index] : fallback;

		private Paint TextPaint()
		{
			var paint = new Paint { TextSize = itemTextSize };
			paint.SetTypeface(itemTextTypeface);
			return paint;
		}

		private float TextWidth(int wheel)
		{
			var paint = TextPaint();
			return items[wheel].Select(item => paint.MeasureText($"{item}")).DefaultIfEmpty(0).Max();
		}

		private float RowHeight(int wheel)
		{
			var height = At(itemHeights, wheel, -1d);
			// A positive height is taken in dp, so 30 dp at density 2 gives 60 px; otherwise the
			// row is 1.5 times the text size, so 28 px text gives 42 px rows.
			return height > 0 ? (float)DpToPx((float)height) : itemTextSize * 1.5f;
		}

		private float Spacing => horizontalSpaceBetweenWheels * Math.Max(0, WheelsCount - 1);

		// Star columns share what is left of width, or fit their widest item when width is null.
		private float[] ColumnWidths(float? width)
		{
			var lengths = Enumerable.Range(0, WheelsCount).Select(w => At(itemWidths, w, GridLength.Star)).ToList();
			// Absolute widths are converted from dp and auto columns always take their widest
			// text; when a width is given, star columns start at 0 here.
			var columns = lengths.Select((length, w) => length.IsAbsolute ? (float)DpToPx((float)length.Value) : length.IsAuto || width == null ? TextWidth(w) : 0).ToArray();
			// This is never below 0. Example: width 400, two wheels, an 8 px gap and one 60 dp
			// column at density 2 (120 px) leave 272 px for the star column.
			var left = Math.Max(0, (width ?? 0) - Spacing - columns.Sum());
			var stars = lengths.Where(length => length.IsStar).Sum(length => length.Value);
			for (int w = 0; w < columns.Length; w++)
			{
				// Star columns split the remainder by weight, so 2* and 1* get two thirds and one
				// third; with no star column nothing is divided.
				if (width != null && lengths[w].IsStar)
					columns[w] = (float)(left * lengths[w].Value / stars);
			}
			return columns;
		}

		/// <summary>
		/// Center splits the spare space, End puts all of it before the item, and Start and Fill
		/// put none; the result is negative when the item is wider than the space.
		/// </summary>
		private static float Offset(LayoutAlignment alignment, float space, float size) =>
			alignment == LayoutAlignment.Center ? (space - size) / 2 : alignment == LayoutAlignment.End ? space - size : 0;

		// Each wheel's visible rows around the selected one (row 0), with the item shown (-1 for none).
		private IEnumerable<(int Wheel, int Row, int Item, Rect Rect)> Rows()
		{
			// This uses the laid-out Width, so star columns only get their share after layout; the
			// sequence is lazy and is rebuilt on every call.
			var columns = ColumnWidths(Width);
			float x = 0;
			for (int w = 0; w < WheelsCount; w++)
			{
				var alignment = At(alignments, w, LayoutAlignment.Center);
				// Fill and templated wheels span their whole column; text wheels are no wider than
				// their widest text and sit in the column by Alignment.
				var wheelWidth = alignment == LayoutAlignment.Fill || At(itemsSimpleTemplates, w, null) != null ? columns[w] : Math.Min(columns[w], TextWidth(w));
				var left = x + Offset(alignment, columns[w], wheelWidth);
				var rowHeight = RowHeight(w);
				for (int row = -VisibleRows / 2; row <= VisibleRows / 2; row++)
				{
					// Non-circular wheels give rows past either end an out-of-range item, which
					// becomes -1 below; circular ones wrap, so a 5-item wheel on item 1 shows
					// items 4, 0, 1, 2, 3.
					int count = items[w].Count, item = selected[w] + row;
					if (At(isWheelCircular, w, false))
						item = Wrap(w, item);
					// Row 0 is centred vertically: with Height 300 and 60 px rows, row 0 spans
					// 120..180 and row -2 spans 0..60.
					var top = (Height - rowHeight) / 2 + row * rowHeight;
					yield return (w, row, item >= 0 && item < count ? item : -1, new Rect((int)left, (int)top, (int)(left + wheelWidth), (int)(top + rowHeight)));
				}
				x += columns[w] + horizontalSpaceBetweenWheels;
			}
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// The natural width puts every column at its text or absolute width and adds the gaps;
			// the height fits five rows of the tallest wheel. ResolveSize then applies the
			// parent's spec.
			var width = ColumnWidths(null).Sum() + Spacing;
			var height = VisibleRows * Enumerable.Range(0, WheelsCount).Select(RowHeight).DefaultIfEmpty(0).Max();
			SetMeasuredDimension(ResolveSize((int)Math.Ceiling(width), widthMeasureSpec), ResolveSize((int)Math.Ceiling(height), heightMeasureSpec));
		}

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			foreach (var (wheel, row, item, rect) in Rows())
			{
				var factory = At(itemsSimpleTemplates, wheel, null);
				if (factory == null || item < 0)
					continue;
				// Rows are keyed by their place around the selection, so after a spin the same
				// slot shows a different item and its old view is offered back for reuse.
				rowViews.TryGetValue((wheel, row), out var view);
				// The callback lets the factory size a view exactly to the row rect and place it
				// there, and asks for a redraw when invalidate is true.
				view = factory(Context, wheel, item, view, false, items[wheel][item], rect, (measured, invalidate) =>
				{
					measured.Measure(MeasureSpec.MakeMeasureSpec(rect.Width(), MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(rect.Height(), MeasureSpecMode.Exactly));
					measured.Layout(rect.Left, rect.Top, rect.Right, rect.Bottom);
					if (invalidate)
						Invalidate();
				});
				rowViews[(wheel, row)] = view;
				// Each returned view is placed on its row rect whether or not the factory used the
				// callback; a null view leaves that row empty.
				view?.Layout(rect.Left, rect.Top, rect.Right, rect.Bottom);
			}
		}

		protected override void OnDraw(Canvas canvas)
		{
			var paint = TextPaint();
			foreach (var (wheel, row, item, rect) in Rows())
			{
				// Selection lines mark the top and bottom of row 0 on every wheel; they are drawn
				// before the empty-row check, so even an empty wheel shows them.
				if (row == 0)
				{
					paint.Color = selectionLinesColor;
					canvas.DrawLine(rect.Left, rect.Top, rect.Right, rect.Top, paint);
					canvas.DrawLine(rect.Left, rect.Bottom, rect.Right, rect.Bottom, paint);
				}
				if (item < 0)
					continue;
				if (At(itemsSimpleTemplates, wheel, null) != null)
				{
					// Draws the view cached by the last OnLayout, so a templated row shows what
					// was current at that layout.
					rowViews.GetValueOrDefault((wheel, row))?.Draw(canvas);
					continue;
				}
				var text = $"{items[wheel][item]}";
				paint.Color = row == 0 ? itemTextSelectedColor : itemTextColor;
				var x = rect.Left + Offset(At(itemAligns, wheel, LayoutAlignment.Center), rect.Width(), paint.MeasureText(text));
				// The baseline centres a band one text size high within the row: top 0, height 42
				// and size 28 give y = 35.
				canvas.DrawText(text, x, rect.Top + (rect.Height() + itemTextSize) / 2, paint);
			}
		}

		// A move turns the pressed wheel by whole rows; a release that changed it raises it as Spin does.
		public override bool OnTouchEvent(MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
			{
				// The hit test uses the wheel's row-0 rect, so a press between wheels, or in
				// column space outside a narrow text wheel, starts no drag (-1).
				touchWheel = Rows().Where(r => r.Row == 0 && r.Rect.Left <= e.GetX() && e.GetX() < r.Rect.Right).Select(r => r.Wheel).DefaultIfEmpty(-1).First();
				touchStartY = e.GetY();
				touchStartItem = touchWheel < 0 ? 0 : selected[touchWheel];
			}
			else if (touchWheel >= 0)
			{
				// Dragging up raises the index. With 60 px rows, 130 px up is round(2.17) = 2
				// rows, so item 2 becomes 4, which is then wrapped or clamped.
				selected[touchWheel] = Wrap(touchWheel, touchStartItem + (int)Math.Round((touchStartY - e.GetY()) / RowHeight(touchWheel)));
				Refresh();
				if (e.Action == MotionEventActions.Up)
				{
					// The index is compared with the one at the press, so a drag that comes back
					// to its start raises nothing.
					if (selected[touchWheel] != touchStartItem)
						OnSelected(touchWheel);
					touchWheel = -1;
				}
			}
			return true;
		}
	}
}
