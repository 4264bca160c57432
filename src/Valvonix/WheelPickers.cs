/*
 * Registers WheelPickerRenderer for the Forms WheelPicker; run this before creating its renderer.
 */
namespace Valvonix
{
	using Valvonix.WheelPickerForms.Droid;
	using Xamarin.Forms.Internals;

	public static class WheelPickers
	{
		public static void Declare()
		{
			Registrar.Registered.Register(typeof(WheelPickerForms.WheelPicker), typeof(WheelPickerRenderer));
		}
	}
}
