// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): only the members
// this project calls, over the stand-in Android classes.
namespace Xamarin.Forms.Platform.Android
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Reflection;
	using System.Threading;
	using System.Threading.Tasks;
	using global::Android.Content;
	using global::Android.Graphics;
	using global::Android.Views;
	using Xamarin.Forms.Internals;
	using AColor = global::Android.Graphics.Color;
	using AView = global::Android.Views.View;
	using Color = Xamarin.Forms.Color;

	public interface IVisualElementRenderer : IRegisterable, IDisposable
	{
		VisualElement Element { get; }
		VisualElementTracker Tracker { get; }
		AView View { get; }
		SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint);
		void SetElement(VisualElement element);
		void SetLabelFor(int? id);
		void UpdateLayout();
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
	{
		public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
		{
		}
	}

	public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView>
	{
	}

	public class VisualElementTracker : IDisposable
	{
		private IVisualElementRenderer renderer;

		public VisualElementTracker(IVisualElementRenderer renderer)
		{
			this.renderer = renderer;
		}

		public void UpdateLayout()
		{
			if (renderer == null)
				return;
			var bounds = renderer.Element.Bounds;
			var context = renderer.View.Context;
			renderer.View.Layout((int)context.ToPixels(bounds.Left), (int)context.ToPixels(bounds.Top), (int)context.ToPixels(bounds.Right), (int)context.ToPixels(bounds.Bottom));
		}

		public void Dispose() => renderer = null;
	}

	public static class Platform
	{
		private static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

		public static IVisualElementRenderer GetRenderer(VisualElement element) => (IVisualElementRenderer)element.GetValue(RendererProperty);

		public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer)
		{
			element.SetValue(RendererProperty, renderer);
			element.IsPlatformEnabled = renderer != null;
		}

		public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
		{
			var type = Registrar.Registered.GetHandlerType(element.GetType());
			// With no registered handler this stub builds its own PlainRenderer, where
			// Xamarin.Forms uses its DefaultRenderer.
			var renderer = type == null ? new PlainRenderer(context) : (IVisualElementRenderer)Activator.CreateInstance(type, context);
			SetRenderer(element, renderer);
			renderer.SetElement(element);
			return renderer;
		}

		private class PlainRenderer : AView, IVisualElementRenderer
		{
			public PlainRenderer(Context context) : base(context)
			{
			}

			public VisualElement Element { get; private set; }
			public VisualElementTracker Tracker => null;
			public AView View => this;

			/// <summary>
			/// Returns the element's own measure in device-independent units, while Xamarin.Forms
			/// renderers measure the native view and return pixels.
			/// </summary>
			public SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint) =>
				Element.Measure(Context.FromPixels(MeasureSpec.GetSize(widthConstraint)), Context.FromPixels(MeasureSpec.GetSize(heightConstraint)));

			public void SetElement(VisualElement element) => Element = element;

			public void SetLabelFor(int? id) => LabelFor = id ?? 0;

			/// <summary>
			/// Empty here with a null Tracker, while Xamarin.Forms renderers lay out through their
			/// tracker.
			/// </summary>
			public void UpdateLayout()
			{
			}

			protected override void OnDraw(Canvas canvas)
			{
				// Stands in for a label's native text view by recording Text with its baseline on
				// the view's bottom edge; other elements draw nothing.
				if (Element is Label label)
					canvas.DrawText(label.Text, Left, Top + Height, new Paint { TextSize = (float)Context.ToPixels(label.FontSize) });
			}
		}
	}

	public static class PlatformExtensions
	{
		private static int lastId;

		public static double FromPixels(this Context context, double pixels) => pixels / context.Resources.DisplayMetrics.Density;

		public static double ToPixels(this Context context, double dp) => dp * context.Resources.DisplayMetrics.Density;

		public static void EnsureId(this AView view)
		{
			if (view.Id <= 0)
				view.Id = Interlocked.Increment(ref lastId);
		}

		public static AColor ToAndroid(this Color color) => new AColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));

		public static float ToScaledPixel(this Font font) => (float)(font.UseNamedSize ? Device.GetNamedSize(font.NamedSize, typeof(Label)) : font.FontSize);

		public static Typeface ToTypeface(this Font font) => Typeface.Create(font.FontFamily, (TypefaceStyle)font.FontAttributes);
	}

	public static class Forms
	{
		/// <summary>
		/// The context is ignored and only platform services are set, while Xamarin.Forms' Init
		/// does much more setup.
		/// </summary>
		public static void Init(Context context) => Device.PlatformServices = new PlatformServices();

		private class PlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => false;
			public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
			public string RuntimePlatform => Device.Android;

			/// <summary>
			/// Runs the action at once on the calling thread, while Android posts it to the main
			/// looper.
			/// </summary>
			public void BeginInvokeOnMainThread(Action action) => action();

			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
				size == NamedSize.Micro ? 10 : size == NamedSize.Small ? 12 : size == NamedSize.Medium ? 16 : size == NamedSize.Large ? 22 : 14;

			// Native content is not measured here.
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

			public Ticker CreateTicker() => throw new NotSupportedException();
			public string GetHash(string input) => throw new NotSupportedException();
			public string GetMD5Hash(string input) => throw new NotSupportedException();
			public Color GetNamedColor(string name) => throw new NotSupportedException();
			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
			public void OpenUriAction(Uri uri) => throw new NotSupportedException();
			public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
			public void QuitApplication() => throw new NotSupportedException();
		}
	}
}
