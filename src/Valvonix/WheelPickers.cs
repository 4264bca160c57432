namespace Valvonix
{
	using Valvonix.WheelPickerForms.Droid;
	using Xamarin.Forms.Internals;

	public static class WheelPickers
	{
		/// <summary>Registers WheelPickerRenderer, so the platform creates it for every WheelPicker.</summary>
		public static void Declare()
		{
			Registrar.Registered.Register(typeof(WheelPickerForms.WheelPicker), typeof(WheelPickerRenderer));
		}
	}
}
