// Does the host's part for a WheelPicker: starts the platform, gets the renderer, lays out,
// draws and touches, printing what the native view holds after each step.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Valvonix;
using Valvonix.WheelPickerCore;
using Valvonix.WheelPickerForms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using Picker = Valvonix.WheelPickerForms.WheelPicker;

// Density 2 means one dp is two pixels, and FromPixels and DpToPx both use that.
var context = new Context(2);
Forms.Init(context);
// Must come before CreateRendererWithContext: with no handler registered the platform returns its
// PlainRenderer, and the cast to the native WheelPicker below then fails.
WheelPickers.Declare();

var picker = new Picker
{
	ItemsSourceMulti = new List<IList> { new List<string> { "Mon", "Tue", "Wed", "Thu", "Fri" }, new List<int> { 8, 9, 10, 11, 12 } },
	WheelDefinitions = new List<WheelDefinition>
	{
		new WheelDefinition { Width = GridLength.Auto, IsCircular = true },
		new WheelDefinition { Width = new GridLength(60), ItemHeight = 30, ItemTemplate = new DataTemplate(() =>
		{
			var label = new Label();
			// The path "." binds the item itself, so 8 shows as 8:00.
			label.SetBinding(Label.TextProperty, ".", stringFormat: "{0}:00");
			return label;
		}) },
	},
	SelectedItemsIndex = new List<int> { 1, 2 },
	HorizontalSpaceBetweenWheels = 8,
	ItemTextColor = Color.Gray,
	ItemTextSelectedColor = Color.Red,
	Command = new Command<WheelChangedEventArgs>(e => Console.WriteLine($"command ran: wheel {e.WheelIndex}, item {e.ItemIndex}")),
};
picker.SelectedItemIndexChanged += (s, e) => Console.WriteLine($"selection event: wheel {e.WheelIndex}, item {e.ItemIndex}");

var renderer = Platform.CreateRendererWithContext(picker, context);
var view = (Valvonix.WheelPicker)renderer.View;
// Lets the picker take up to 1000 px each way, or less if it needs less.
var atMost = Android.Views.View.MeasureSpec.MakeMeasureSpec(1000, MeasureSpecMode.AtMost);
var size = renderer.GetDesiredSize(atMost, atMost).Request;
Console.WriteLine($"desired size: {size.Width} x {size.Height} px, wheels: {view.WheelsCount}");

void LayOutAndDraw(string step)
{
	// Forms bounds are in device-independent units, so the pixel size is halved here.
	picker.Layout(new Rectangle(0, 0, context.FromPixels(size.Width), context.FromPixels(size.Height)));
	renderer.UpdateLayout();
	// A fresh canvas each time, so only this step's drawing is printed.
	var canvas = new Canvas();
	view.Draw(canvas);
	Console.WriteLine($"-- {step}: element selection [{string.Join(", ", picker.SelectedItemsIndex)}], native [{string.Join(", ", view.SelectedItemsIndex)}], text size {view.ItemTextSize} px");
	foreach (var drawn in canvas.Drawn)
		Console.WriteLine(drawn);
}

LayOutAndDraw("laid out");
picker.ItemTextFont = Font.SystemFontOfSize(20, FontAttributes.Bold);
LayOutAndDraw("after ItemTextFont changed");
// This only raises PropertyRequest on the Forms picker; if it reaches the native Spin, 7 wraps to
// 2 (Wed) on the circular 5-day wheel.
picker.Spin(0, 7);
LayOutAndDraw("after Spin(0, 7) on the circular wheel");
view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, view.Width - 10, view.Height / 2, 0));
// If the 30 dp item height reaches the native view as 60 px rows, 130 px up is round(2.17) = 2
// rows, which takes the wheel from 10 to 12.
view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, view.Width - 10, view.Height / 2 - 130, 0));
// The release repeats the last move, and since the index has changed it raises the selection
// event.
view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, view.Width - 10, view.Height / 2 - 130, 0));
LayOutAndDraw("after dragging the second wheel up by 130 px");
