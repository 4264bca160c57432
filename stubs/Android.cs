// Stand-in for the Android SDK: plain classes with only the members this project calls. Canvas
// keeps what was drawn so that a run can print it.
namespace Android.Content
{
	public class Context
	{
		/// <summary>
		/// Android's Context is abstract and takes the density from the device; here the density is
		/// passed in and stays fixed.
		/// </summary>
		public Context(float density)
		{
			Resources = new Res.Resources { DisplayMetrics = new Util.DisplayMetrics { Density = density } };
		}

		public Res.Resources Resources { get; }
	}
}

namespace Android.Content.Res
{
	public class Resources
	{
		public Util.DisplayMetrics DisplayMetrics { get; set; }
	}
}

namespace Android.Util
{
	public class DisplayMetrics
	{
		public float Density { get; set; }
	}
}

namespace Android.Graphics
{
	using System.Collections.Generic;

	public readonly record struct Color(byte R, byte G, byte B, byte A)
	{
		public static readonly Color Black = new Color(0, 0, 0, 255);
		public static readonly Color Gray = new Color(136, 136, 136, 255);
	}

	public enum TypefaceStyle
	{
		Normal, Bold, Italic, BoldItalic
	}

	public record Typeface(string FamilyName, TypefaceStyle Style)
	{
		public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
	}

	public class Rect
	{
		public int Left, Top, Right, Bottom;

		public Rect(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Width() => Right - Left;

		public int Height() => Bottom - Top;
	}

	public class Paint
	{
		public Color Color { get; set; }
		public float TextSize { get; set; }
		public Typeface Typeface { get; private set; }

		public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

		// Every character is taken as half the text size wide.
		public float MeasureText(string text) => text.Length * TextSize / 2;
	}

	// A text, or a line where Text is null.
	public record Drawn(string Text, float X, float Y, float StopX, float StopY, Color Color, float TextSize, Typeface Typeface);

	public class Canvas
	{
		public List<Drawn> Drawn { get; } = new List<Drawn>();

		public void DrawText(string text, float x, float y, Paint paint) => Drawn.Add(new Drawn(text, x, y, x, y, paint.Color, paint.TextSize, paint.Typeface));

		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => Drawn.Add(new Drawn(null, startX, startY, stopX, stopY, paint.Color, 0, null));
	}
}

namespace Android.Views
{
	using System;
	using Android.Content;
	using Android.Graphics;

	public enum MeasureSpecMode
	{
		Unspecified = 0, Exactly = 0x40000000, AtMost = unchecked((int)0x80000000)
	}

	public enum MotionEventActions
	{
		Down, Up, Move
	}

	public class MotionEvent
	{
		public MotionEventActions Action { get; private set; }
		private float x, y;

		/// <summary>
		/// downTime, eventTime and metaState are dropped here, while Android's MotionEvent keeps
		/// them.
		/// </summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent { Action = action, x = x, y = y };

		public float GetX() => x;

		public float GetY() => y;
	}

	public class View : IDisposable
	{
		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		public object Tag { get; set; }
		public int Id { get; set; }
		public int LabelFor { get; set; }
		public string ContentDescription { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public int MinimumWidth { get; set; }
		public int MinimumHeight { get; set; }
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;

			public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;

			public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ~0x3FFFFFFF);
		}

		public static int ResolveSize(int size, int measureSpec)
		{
			var mode = MeasureSpec.GetMode(measureSpec);
			var specSize = MeasureSpec.GetSize(measureSpec);
			return mode == MeasureSpecMode.Exactly ? specSize : mode == MeasureSpecMode.AtMost ? Math.Min(size, specSize) : size;
		}

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

		/// <summary>
		/// Android's default OnMeasure gives the spec size for AtMost as well as Exactly; this stub
		/// gives the smaller of the minimum and the spec size.
		/// </summary>
		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
			SetMeasuredDimension(ResolveSize(MinimumWidth, widthMeasureSpec), ResolveSize(MinimumHeight, heightMeasureSpec));

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		public void Layout(int l, int t, int r, int b)
		{
			Left = l;
			Top = t;
			Width = r - l;
			Height = b - t;
			// changed is always true here, while Android passes whether the bounds differ from
			// before.
			OnLayout(true, l, t, r, b);
		}

		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
		}

		public void Draw(Canvas canvas) => OnDraw(canvas);

		protected virtual void OnDraw(Canvas canvas)
		{
		}

		// The host of this stand-in calls Layout and Draw.
		public void RequestLayout()
		{
		}

		/// <summary>
		/// Does nothing here, while Android schedules a redraw.
		/// </summary>
		public void Invalidate()
		{
		}

		public bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

		public virtual bool OnTouchEvent(MotionEvent e) => false;

		public void Dispose() => Dispose(true);

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public class ViewGroup : View
	{
		public ViewGroup(Context context) : base(context)
		{
		}

		public class LayoutParams
		{
			public const int MatchParent = -1;

			public int Width, Height;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}
		}
	}
}
