/*
 * Exercises the Forms wheel picker through its Android renderer: each test builds a picker, asks
 * the platform for its renderer, and checks either renderer properties or what a draw onto a
 * recording canvas produced. The helpers Render, Draw and Drag must be used in that order, because
 * Draw and Drag need a renderer already attached to the picker. All tests share one static Context
 * and the registration done once in the static constructor. The assertions treat that context as
 * two pixels per dp: 8 dp of spacing reads back as 16 and a 10 sized font as 20 px.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Microsoft.Extensions.Logging;
using Valvonix;
using Valvonix.WheelPickerCore;
using Valvonix.WheelPickerForms;
using Valvonix.WheelPickerForms.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Color = Xamarin.Forms.Color;
using WheelPicker = Valvonix.WheelPickerForms.WheelPicker;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WheelPickerTests
{
	/// <summary>
	/// Shared by every test; the static constructor hands it to Forms.Init, and every renderer here
	/// is created with it.
	/// </summary>
	private static readonly Context Context = new Context(2);

	/// <summary>
	/// Runs once, before the first test uses the class, so Forms.Init and Declare both happen
	/// exactly once for the whole run.
	/// </summary>
	static WheelPickerTests()
	{
		Forms.Init(Context);
		WheelPickers.Declare();
	}

	/// <summary>
	/// One default WheelDefinition per item list keeps the two counts equal; MisconfigurationThrows
	/// shows that a mismatch makes renderer creation throw.
	/// </summary>
	private static WheelPicker Picker(params IList[] wheels) =>
		new WheelPicker { ItemsSourceMulti = wheels, WheelDefinitions = wheels.Select(_ => new WheelDefinition()).ToList() };

	/// <summary>
	/// The cast only succeeds when the platform picks WheelPickerRenderer for WheelPicker, which
	/// the first test checks directly.
	/// </summary>
	private static WheelPickerRenderer Render(WheelPicker picker) => (WheelPickerRenderer)Platform.CreateRendererWithContext(picker, Context);

	/// <summary>Lays the picker out at 200 x 150 dp (400 x 300 px) and draws it.</summary>
	private static List<Drawn> Draw(WheelPicker picker)
	{
		// Layout sets only the element's bounds; UpdateLayout pushes them to the native view.
		// Without it the view would draw at its previous size.
		picker.Layout(new Rectangle(0, 0, 200, 150));
		var renderer = Platform.GetRenderer(picker);
		renderer.UpdateLayout();
		// The test Canvas records each draw call in Drawn; entries with a null Text are non-text
		// drawing, such as the green lines counted in the first drawing test.
		var canvas = new Canvas();
		renderer.View.Draw(canvas);
		return canvas.Drawn;
	}

	/// <summary>
	/// x = 200 px is the middle of the 400 px wide view. With a single Move between Down and Up,
	/// the whole gesture is one jump of toY − fromY.
	/// </summary>
	private static void Drag(Android.Views.View view, float fromY, float toY)
	{
		view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 200, fromY, 0));
		view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, 200, toY, 0));
		view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 200, toY, 0));
	}

	/// <summary>
	/// Does nothing on attach or detach; it exists only so a test can check that the renderer
	/// becomes the effect's Control.
	/// </summary>
	private class TestEffect : Xamarin.Forms.Platform.Android.PlatformEffect
	{
		protected override void OnAttached()
		{
		}

		protected override void OnDetached()
		{
		}
	}

	/// <summary>
	/// Target of the SelectedItemsIndex binding in the drag test, which checks that a drag writes
	/// the new selection back into it.
	/// </summary>
	private class Model
	{
		public IList<int> Selection { get; set; }
	}

	/// <summary>
	/// Records every formatted message, since IsEnabled returns true for all levels. Once
	/// registered through DependencyService it stays registered for the rest of the run.
	/// </summary>
	private class Logger : List<string>, ILogger<Valvonix.WheelPicker>
	{
		public IDisposable BeginScope<TState>(TState state) => null;
		public bool IsEnabled(LogLevel logLevel) => true;
		public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) => Add(formatter(state, exception));
	}

	[Fact]
	public void DeclareMakesThePlatformCreateTheRenderer()
	{
		var picker = new WheelPicker();
		var renderer = Platform.CreateRendererWithContext(picker, Context);
		Assert.IsType<WheelPickerRenderer>(renderer);
		Assert.Same(renderer, renderer.View);
		Assert.Same(renderer, Platform.GetRenderer(picker));
	}

	[Fact]
	public void ElementSettingsReachTheNativeViewAndAreDrawn()
	{
		var picker = Picker(new[] { "a", "b", "c" }, new[] { "d", "e" });
		picker.SelectedItemsIndex = new[] { 1, 0 };
		picker.ItemTextColor = Color.Blue;
		picker.ItemTextSelectedColor = Color.Red;
		picker.SelectionLinesColor = Color.Green;
		picker.ItemTextFont = Font.SystemFontOfSize(10, FontAttributes.Bold);
		picker.HorizontalSpaceBetweenWheels = 8;
		picker.AutomationId = "picker";
		var effect = new TestEffect();
		picker.Effects.Add(effect);
		var renderer = Render(picker);

		// 4 dp × 2 = 8 would be the spacing for 4; here 8 dp becomes 16 px.
		Assert.Equal(16, renderer.HorizontalSpaceBetweenWheels);
		Assert.Equal("picker", renderer.ContentDescription);
		Assert.Same(renderer, effect.Control);
		((IVisualElementRenderer)renderer).SetLabelFor(7);
		Assert.Equal(7, renderer.LabelFor);
		((IVisualElementRenderer)renderer).SetLabelFor(null);
		// Passing null resets LabelFor to 0.
		Assert.Equal(0, renderer.LabelFor);

		var drawn = Draw(picker);
		Assert.Equal(new[] { "a", "b", "c", "d", "e" }, drawn.Where(d => d.Text != null).Select(d => d.Text));
		Assert.All(drawn.Where(d => d.Text != null), d => Assert.Equal((20f, TypefaceStyle.Bold), (d.TextSize, d.Typeface.Style)));
		// Wheel 0 selects index 1, so "b" is the one drawn in ItemTextSelectedColor, while the
		// unselected "a" uses ItemTextColor.
		Assert.Equal(Color.Red.ToAndroid(), drawn.Single(d => d.Text == "b").Color);
		Assert.Equal(Color.Blue.ToAndroid(), drawn.Single(d => d.Text == "a").Color);
		Assert.Equal(4, drawn.Count(d => d.Text == null && d.Color == Color.Green.ToAndroid()));
	}

	[Fact]
	public void ColumnsFollowWidthsSpacingAndAlignment()
	{
		// Text size 28 px, so a character is 14 px wide and a row 42 px high; spacing 10 px.
		var picker = Picker(new[] { "a", "bbbb" }, new[] { "cc" }, new[] { "d" }, new[] { "e" });
		picker.HorizontalSpaceBetweenWheels = 5;
		var lengths = new[] { GridLength.Auto, new GridLength(30), new GridLength(1, GridUnitType.Star), new GridLength(3, GridUnitType.Star) };
		var alignments = new[] { LayoutAlignment.Center, LayoutAlignment.Center, LayoutAlignment.Start, LayoutAlignment.End };
		for (int w = 0; w < 4; w++)
		{
			picker.WheelDefinitions[w].Width = lengths[w];
			picker.WheelDefinitions[w].Alignment = alignments[w];
		}
		picker.WheelDefinitions[0].IsCircular = true;
		var renderer = Render(picker);

		// Auto width 56 comes from "bbbb" (4 × 14 px). The absolute 30 dp gives 60 px, each star
		// wheel asks only for its one character (14 px), and three gaps of 10 px add 30.
		Assert.Equal(56 + 60 + 14 + 14 + 30, ((IVisualElementRenderer)renderer).GetDesiredSize(0, 0).Request.Width);
		// Only text entries are kept. The circular wheel draws "a" more than once, so each X is
		// read from the first match.
		var drawn = Draw(picker).Where(d => d.Text != null).ToList();
		// Auto 56, absolute 60, then 254 px shared 1:3 by the stars.
		Assert.Equal(new float[] { 21, 82, 136, 386 }, new[] { "a", "cc", "d", "e" }.Select(t => drawn.First(d => d.Text == t).X));
		// The circular wheel fills all five rows; the others only their one item's row.
		Assert.Equal(5, drawn.Count(d => d.X < 60));
		// 129 is the top of the middle row, (300 − 42) / 2.
		Assert.Equal(new float[] { 129 + 35 }, drawn.Where(d => d.Text == "cc").Select(d => d.Y));
	}

	[Fact]
	public void TemplatedRowsAreBoundLaidOutAndRecycled()
	{
		var made = new List<VisualElement>();
		var template = new DataTemplate(() =>
		{
			var label = new Label();
			made.Add(label);
			return label;
		});
		var picker = new WheelPicker
		{
			ItemsSourceSimple = Enumerable.Range(0, 9).ToList(),
			WheelDefinitions = new[] { new WheelDefinition { ItemHeight = 20, ItemTemplate = template } },
			SelectedItemsIndex = new[] { 4 },
		};
		Render(picker);
		Draw(picker);
		// Rows are 20 dp = 40 px in a 300 px view, so only five templates are made, bound to the
		// items around the selected 4.
		Assert.Equal(new object[] { 2, 3, 4, 5, 6 }, made.Select(e => e.BindingContext));
		Assert.All(made, e => Assert.Equal(new Rectangle(0, 0, 200, 20), e.Bounds));

		var row = Platform.GetRenderer(made[0]).View;
		// Measured now so the remeasure after the text change can be seen against it.
		row.Measure(0, 0);
		picker.Spin(0, 5);
		Draw(picker);
		// After the spin no new label is made; the existing ones are rebound, so the first now
		// shows 3 instead of 2.
		Assert.Equal(5, made.Count);
		Assert.Equal(3, made[0].BindingContext);
		Assert.Equal(0, row.MeasuredWidth);
		((Label)made[0]).Text = "changed";
		// Changing a row's content remeasures it at the full row size, 400 × 40 px.
		Assert.Equal((400, 40), (row.MeasuredWidth, row.MeasuredHeight));

		// New definitions discard the old rows: five more labels are made with the default item
		// height.
		picker.WheelDefinitions = new[] { new WheelDefinition { ItemTemplate = template } };
		Draw(picker);
		Assert.Equal(10, made.Count);
		Assert.Equal(1, Platform.GetRenderer(made[5]).View.Tag);
		picker.WheelDefinitions = new[] { new WheelDefinition() };
		// Without a template the wheel draws item text directly; "5" is the selection left by the
		// earlier spin.
		Assert.Contains(Draw(picker), d => d.Text == "5");
	}

	[Fact]
	public void ALoadingImageRowWaitsBeforeItIsRemeasured()
	{
		var image = new Image();
		var picker = new WheelPicker
		{
			ItemsSourceSimple = new[] { "a" },
			WheelDefinitions = new[] { new WheelDefinition { ItemTemplate = new DataTemplate(() => image) } },
		};
		Render(picker);
		Draw(picker);
		var row = Platform.GetRenderer(image).View;
		((IImageController)image).SetIsLoading(true);
		// While the image reports loading, a change such as Aspect does not remeasure the row, so
		// the width stays 0 until loading ends.
		row.Measure(0, 0);
		image.Aspect = Aspect.Fill;
		Assert.Equal(0, row.MeasuredWidth);
		((IImageController)image).SetIsLoading(false);
		Assert.Equal(400, row.MeasuredWidth);
	}

	[Fact]
	public void DraggingAWheelChangesTheSelectionOnce()
	{
		var picker = Picker(Enumerable.Range(0, 10).ToList());
		var model = new Model();
		picker.BindingContext = model;
		picker.SetBinding(WheelPicker.SelectedItemsIndexProperty, nameof(Model.Selection));
		var events = new List<WheelChangedEventArgs>();
		var commands = new List<object>();
		picker.SelectedItemIndexChanged += (s, e) => events.Add(e);
		picker.Command = new Command(commands.Add);
		var renderer = Render(picker);
		Draw(picker);

		// Rows are 42 px high: two rows up.
		Drag(renderer, 150, 66);
		Assert.Equal(new[] { 2 }, picker.SelectedItemsIndex);
		Assert.Equal(new[] { 2 }, model.Selection);
		Assert.Equal((0, 2), (events.Single().WheelIndex, events.Single().ItemIndex));
		// The command receives the very same event-args object as the event.
		Assert.Same(events.Single(), commands.Single());

		// A drag far past the end clamps to the last index, 9, on this non-circular wheel. It
		// still raises exactly one more event.
		Drag(renderer, 150, -1000);
		Assert.Equal(new[] { 9 }, picker.SelectedItemsIndex);
		Assert.Equal(2, events.Count);
	}

	[Fact]
	public void EachLaterPropertyChangeReachesTheNativeView()
	{
		var picker = new WheelPicker();
		var renderer = Render(picker);
		var heard = new List<string>();
		renderer.ElementPropertyChanged += (s, e) => heard.Add(e.PropertyName);
		var command = new Command(() => { });

		picker.ItemsSourceMulti = new IList[] { new[] { "a" }, new[] { "b" } };
		Assert.Equal(2, renderer.WheelsCount);
		picker.ItemsSourceSimple = new[] { "a", "b", "c" };
		Assert.Equal(1, renderer.WheelsCount);
		picker.WheelDefinitions = new[] { new WheelDefinition { Width = new GridLength(10) } };
		Assert.Equal(new GridLength(10), renderer.ItemWidths.Single());
		picker.SelectedItemsIndex = new[] { 2 };
		Assert.Equal(new[] { 2 }, renderer.SelectedItemsIndex);
		picker.Command = command;
		Assert.Same(command, renderer.SelectedItemIndexChangedCommand);
		picker.HorizontalSpaceBetweenWheels = 4;
		Assert.Equal(8, renderer.HorizontalSpaceBetweenWheels);
		picker.SelectionLinesColor = Color.Red;
		picker.ItemTextColor = Color.Green;
		picker.ItemTextSelectedColor = Color.Blue;
		Assert.Equal((Color.Red.ToAndroid(), Color.Green.ToAndroid(), Color.Blue.ToAndroid()), (renderer.SelectionLinesColor, renderer.ItemTextColor, renderer.ItemTextSelectedColor));
		picker.ItemTextFont = Font.SystemFontOfSize(10, FontAttributes.Italic);
		Assert.Equal((20f, TypefaceStyle.Italic), (renderer.ItemTextSize, renderer.ItemTextTypeface.Style));
		// Ten different properties were set above, and each raised ElementPropertyChanged under
		// its own name.
		Assert.Equal(10, heard.Distinct().Count());
	}

	[Fact]
	public void SpinTurnsTheWheelWrappingOnlyWhenCircular()
	{
		var picker = Picker(new[] { "a", "b", "c" }, new[] { "d", "e", "f" });
		picker.WheelDefinitions[0].IsCircular = true;
		var commands = new List<object>();
		picker.Command = new Command(commands.Add);
		var events = new List<WheelChangedEventArgs>();
		picker.SelectedItemIndexChanged += (s, e) => events.Add(e);
		Render(picker);

		picker.Spin(0, 4);
		picker.Spin(1, 9);
		// The circular wheel wraps 4 to 4 mod 3 = 1. The other wheel clamps 9 to its last index,
		// 2.
		Assert.Equal(new[] { 1, 2 }, picker.SelectedItemsIndex);
		Assert.Equal(new[] { (0, 1), (1, 2) }, events.Select(e => (e.WheelIndex, e.ItemIndex)));
		Assert.Equal(events, commands);
	}

	[Fact]
	public void MisconfigurationThrows()
	{
		var picker = Picker(new[] { "a" }, new[] { "b" }, new[] { "c" });
		picker.WheelDefinitions = picker.WheelDefinitions.Concat(new[] { new WheelDefinition(), new WheelDefinition() }).ToList();
		var exception = Assert.Throws<Exception>(() => Render(picker));
		// The message names both counts: 5 definitions against 3 item lists.
		Assert.Contains("5", exception.Message);
		Assert.Contains("3", exception.Message);

		var renderer = (IVisualElementRenderer)Render(new WheelPicker());
		// SetElement accepts only a WheelPicker.
		Assert.Throws<ArgumentException>(() => renderer.SetElement(new Label()));
	}

	[Fact]
	public void ItemsSourceSimpleWinsAndDefinitionsAloneGiveEmptyWheels()
	{
		// When both sources are set, ItemsSourceSimple decides the wheel count. With no source,
		// the definitions alone decide it, giving empty wheels.
		Assert.Equal(1, Render(new WheelPicker { ItemsSourceSimple = new[] { "a" }, ItemsSourceMulti = new IList[] { new[] { "b" }, new[] { "c" } } }).WheelsCount);
		Assert.Equal(2, Render(new WheelPicker { WheelDefinitions = new[] { new WheelDefinition(), new WheelDefinition() } }).WheelsCount);
	}

	[Fact]
	public void ARegisteredLoggerTurnsTracingOn()
	{
		// This check must come before the registration below, because the registration is global
		// and stays in place.
		Assert.False(Render(Picker(new[] { "a" })).EnableTrace);
		var logger = new Logger();
		DependencyService.RegisterSingleton<ILogger<Valvonix.WheelPicker>>(logger);
		Assert.True(Render(Picker(new[] { "a" })).EnableTrace);
		// Creating the renderer logged exactly two messages.
		Assert.Equal(2, logger.Count);
	}

	[Fact]
	public void AReplacedOrDisposedElementNoLongerDrivesTheView()
	{
		var first = Picker(new[] { "a", "b" });
		var renderer = Render(first);
		var second = Picker(new[] { "c", "d", "e" });
		((IVisualElementRenderer)renderer).SetElement(second);
		first.Spin(0, 1);
		first.ItemTextColor = Color.Red;
		// After SetElement the first picker no longer drives the view: its spin and colour change
		// leave the renderer on the second picker's values.
		Assert.Equal(new[] { 0 }, renderer.SelectedItemsIndex);
		Assert.NotEqual(Color.Red.ToAndroid(), renderer.ItemTextColor);
		second.Spin(0, 2);
		Assert.Equal(new[] { 2 }, second.SelectedItemsIndex);

		var tracker = ((IVisualElementRenderer)renderer).Tracker;
		renderer.Dispose();
		// After Dispose, spins from either side no longer change the element's selection, and a
		// layout pass through the old tracker leaves the view's width at 0.
		second.Spin(0, 0);
		renderer.Spin(0, 1);
		Assert.Equal(new[] { 2 }, second.SelectedItemsIndex);
		second.Layout(new Rectangle(0, 0, 10, 10));
		tracker.UpdateLayout();
		Assert.Equal(0, renderer.Width);
	}
}
