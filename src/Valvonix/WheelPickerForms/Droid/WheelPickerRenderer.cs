/*
 * Connects a Xamarin.Forms WheelPicker element to the native Android wheel view this class
 * extends, acting as its platform renderer. SetElement goes through UpdateElement to
 * OnElementChanged, which detaches from the old element, copies every property to the native view
 * in UpdateAll and subscribes to later changes that OnPropertyChanged applies one by one.
 * Selection flows both ways: native changes are written back to the element while _isChanging
 * blocks the echo, and the element's PropertyRequest spins a wheel. Item templates become native
 * views through CreateItemView, which keeps the Forms renderers it creates, and their change
 * handlers, until templates are rebuilt or the renderer is disposed.
 */
namespace Valvonix.WheelPickerForms.Droid
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using Android.Content;
	using Android.Graphics;
	using Android.Views;
	using Localization;
	using Microsoft.Extensions.Logging;
	using Valvonix.WheelPickerCore;
	using Xamarin.Forms;
	using Xamarin.Forms.Internals;
	using Xamarin.Forms.Platform.Android;
	using Color = Xamarin.Forms.Color;
	using Rect = Android.Graphics.Rect;
	using View = Android.Views.View;

	public class WheelPickerRenderer : Valvonix.WheelPicker, IVisualElementRenderer, IRegisterable, IEffectControlProvider
	{
		private readonly ILogger logger;

		private WheelPicker element;
		/// <summary>
		/// Next key for activeViewRenderers. It starts at 1, grows by one per created item renderer
		/// and goes back to 1 whenever the map is emptied.
		/// </summary>
		private int activeViewRendererIndex = 1;
		/// <summary>
		/// Item renderers owned by this view, keyed by the integer kept in each item view's Tag.
		/// Each one is disposed when templates are rebuilt and on Dispose.
		/// </summary>
		private readonly Dictionary<int, IVisualElementRenderer> activeViewRenderers = new Dictionary<int, IVisualElementRenderer>();
		/// <summary>
		/// Handlers attached to item elements, kept per element so they can be detached before the
		/// renderers go away.
		/// </summary>
		private readonly Dictionary<VisualElement, PropertyChangedEventHandler> itemHandlers = new Dictionary<VisualElement, PropertyChangedEventHandler>();
		private VisualElementTracker tracker;
		/// <summary>
		/// The LabelFor value found on the first SetLabelFor call, restored whenever null is passed
		/// later.
		/// </summary>
		private int? defaultLabelFor;
		private EventHandler<VisualElementChangedEventArgs> _elementChanged;
		private EventHandler<PropertyChangedEventArgs> _propertyChanged;
		/// <summary>
		/// True only while a native selection change is being written to the element, so
		/// OnPropertyChanged does not push that SelectedItemsIndex back into the native view.
		/// </summary>
		private bool _isChanging;
		/// <summary>
		/// Set only during binding in CreateItemView. It lets the item handler ignore changes of
		/// the property named by string 29 on that element.
		/// </summary>
		private VisualElement _elementBeingBound;

		public WheelPickerRenderer(Context context) : base(context)
		{
			// The logger may be null. Every later use goes through a null check, and UpdateAll
			// turns native tracing on only when a logger exists.
			logger = DependencyService.Get<ILogger<Valvonix.WheelPicker>>();
			logger?.LogTrace(StringTable.GetString20());
		}

		[Obsolete("Use Valvonix.WheelPickers.Declare() instead")]
		public static void InitializeForms()
		{
		}

		private void OnElementChanged(ElementChangedEventArgs<WheelPicker> e)
		{
			this.logger?.LogTrace(string.Format(StringTable.GetString21(), e.NewElement?.AutomationId, e.NewElement != null, e.OldElement != null));

			// Subscribers hear of the swap before any detaching or copying starts.
			_elementChanged?.Invoke(this, new VisualElementChangedEventArgs(e.OldElement, e.NewElement));

			if (e.OldElement != null)
			{
				e.OldElement.PropertyRequest -= RequestReceived;
				e.OldElement.PropertyChanged -= OnPropertyChanged;
				// UpdateAll adds this handler again for the new element, so removing it here keeps
				// it from running twice after a swap.
				this.SelectedItemIndexChanged -= OnSelectedItemIndexChanged;
				this.SelectedItemIndexChangedCommand = null;
			}

			if (e.NewElement != null)
			{
				this.EnsureId();

				if (tracker == null)
				{
					tracker = new VisualElementTracker(this);
				}

				// Runs before the element subscriptions below, so the initial copy does not go
				// through OnPropertyChanged. It reads the field that UpdateElement has already set
				// to the new element.
				UpdateAll();

				e.NewElement.PropertyRequest += RequestReceived;
				e.NewElement.PropertyChanged += OnPropertyChanged;
			}

			// Runs on every swap, including a swap to a null element.
			EffectUtilities.RegisterEffectControlProvider(this, e.OldElement, e.NewElement);
		}

		void UpdateAll()
		{
			this.SelectedItemIndexChangedCommand = this.element.Command;
			EnableTrace = this.logger != null;
			SelectedItemIndexChanged += OnSelectedItemIndexChanged;
			HorizontalSpaceBetweenWheels = (float)DpToPx((float)element.HorizontalSpaceBetweenWheels);
			// Only the first non-null source among simple items, multi items and wheel definitions
			// is used. Definitions alone give one empty list per definition, e.g. three
			// definitions give three empty lists. Sources are set before
			// UpdateItemsSimpleTemplates, which compares WheelsCount with the definition count.
			if (element.ItemsSourceSimple != null)
			{
				ItemsSourceSimple = element.ItemsSourceSimple;
			}
			else if (element.ItemsSourceMulti != null)
			{
				ItemsSourceMulti = element.ItemsSourceMulti;
			}
			else if (element.WheelDefinitions != null)
			{
				ItemsSourceMulti = element.WheelDefinitions
					.Select(_ => new List<object>())
					.ToList();
			}

			if (element.WheelDefinitions != null)
			{
				UpdateItemsSimpleTemplates();
			}

			// Color.Default means no value, so the native default stays in place. The same rule
			// holds for both text colours below.
			if (element.SelectionLinesColor != Color.Default)
			{ 
				SelectionLinesColor = element.SelectionLinesColor.ToAndroid();
			}

			if (element.SelectedItemsIndex != null)
			{
				SelectedItemsIndex = element.SelectedItemsIndex;
			}

			if (element.ItemTextColor != Color.Default)
			{
				ItemTextColor = element.ItemTextColor.ToAndroid();
			}

			if (element.ItemTextSelectedColor != Color.Default)
			{
				ItemTextSelectedColor = element.ItemTextSelectedColor.ToAndroid();
			}

			// Font size and wheel spacing are in device-independent units and are converted to
			// pixels for the native view.
			ItemTextSize = (float)DpToPx(element.ItemTextFont.ToScaledPixel());
			ItemTextTypeface = element.ItemTextFont.ToTypeface();
		}

		void OnSelectedItemIndexChanged(object sender, WheelChangedEventArgs e)
		{
			// While the flag is set, OnPropertyChanged ignores the SelectedItemsIndex notification
			// caused by the write below instead of copying the same selection back to the native
			// view.
			_isChanging = true;
			this.element.SelectedItemsIndex = this.SelectedItemsIndex;
			element.OnSelectedItemsIndexChanged(e);
			_isChanging = false;
		}
		
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Forwards every element change to ElementPropertyChanged subscribers before handling
			// it here.
			this._propertyChanged?.Invoke(this, e);

			if (e.PropertyName == WheelPicker.ItemsSourceSimpleProperty.PropertyName)
			{
				ItemsSourceSimple = element.ItemsSourceSimple;
			}
			else if (e.PropertyName == WheelPicker.ItemsSourceMultiProperty.PropertyName)
			{
				ItemsSourceMulti = element.ItemsSourceMulti;
			}
			else if (e.PropertyName == WheelPicker.CommandProperty.PropertyName)
			{
				SelectedItemIndexChangedCommand = element.Command;
			}
			else if (e.PropertyName == WheelPicker.HorizontalSpaceBetweenWheelsProperty.PropertyName)
			{
				HorizontalSpaceBetweenWheels = (float)DpToPx((float)element.HorizontalSpaceBetweenWheels);
			}
			else if (e.PropertyName == WheelPicker.WheelDefinitionsProperty.PropertyName)
			{
				// Changed definitions only rebuild templates; the items source is left as it is.
				UpdateItemsSimpleTemplates();
			}
			else if (e.PropertyName == WheelPicker.SelectionLinesColorProperty.PropertyName)
			{ 
				if (element.SelectionLinesColor != Color.Default)
				{
					SelectionLinesColor = element.SelectionLinesColor.ToAndroid();
				}
			}
			else if (e.PropertyName == WheelPicker.SelectedItemsIndexProperty.PropertyName)
			{
				// Skips writes that come from OnSelectedItemIndexChanged itself.
				if (element.SelectedItemsIndex != null && _isChanging == false)
				{
					SelectedItemsIndex = element.SelectedItemsIndex;
				}
			}
			else if (e.PropertyName == WheelPicker.ItemTextFontProperty.PropertyName)
			{
				ItemTextSize = (float)DpToPx(element.ItemTextFont.ToScaledPixel());
				ItemTextTypeface = element.ItemTextFont.ToTypeface();
			}
			else if (e.PropertyName == WheelPicker.ItemTextColorProperty.PropertyName)
			{
				if (element.ItemTextColor != Color.Default)
				{
					ItemTextColor = element.ItemTextColor.ToAndroid();
				}
			}
			else if (e.PropertyName == WheelPicker.ItemTextSelectedColorProperty.PropertyName)
			{
				if (element.ItemTextSelectedColor != Color.Default)
				{
					ItemTextSelectedColor = element.ItemTextSelectedColor.ToAndroid();
				}
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Element subscriptions exist only while an element is set, so they are removed
				// only then.
				if (this.element != null)
				{
					this.SelectedItemIndexChanged -= OnSelectedItemIndexChanged;
					this.element.PropertyChanged -= OnPropertyChanged;
					this.element.PropertyRequest -= RequestReceived;
				}

				this.tracker?.Dispose();

				// Item handlers are detached before their renderers are disposed, in the same
				// order UpdateItemsSimpleTemplates uses.
				foreach (var kvp in itemHandlers)
				{
					kvp.Key.PropertyChanged -= kvp.Value;
				}
				foreach (var kvp in activeViewRenderers)
				{
					kvp.Value.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}

		// IVisualElementRenderer

		SizeRequest IVisualElementRenderer.GetDesiredSize(int widthConstraint, int heightConstraint)
		{
			// Measures with the given constraints, then reports the measured size as the request
			// and the view's minimum size as the minimum.
			Measure(widthConstraint, heightConstraint);
			return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight), new Size(MinimumWidth, MinimumHeight));
		}

		void IVisualElementRenderer.SetElement(VisualElement element)
		{
			// Anything other than a WheelPicker is refused with an ArgumentException. A null
			// element takes the same path, since the as cast gives null.
			this.UpdateElement(element as WheelPicker ??
			                      throw new ArgumentException(StringTable.GetString22()));

			if (!string.IsNullOrEmpty(this.Element.AutomationId))
			{
				ContentDescription = this.Element.AutomationId;
			}
		}

		void IVisualElementRenderer.SetLabelFor(int? id)
		{
			if (defaultLabelFor == null)
			{
				defaultLabelFor = LabelFor;
			}

			// defaultLabelFor is already set above, so the cast never sees null.
			LabelFor = (int)(id ?? defaultLabelFor);
		}

		void IVisualElementRenderer.UpdateLayout() => tracker?.UpdateLayout();

		public event EventHandler<VisualElementChangedEventArgs> ElementChanged
		{
			add => _elementChanged += value;
			remove => _elementChanged -= value;
		}

		public event EventHandler<PropertyChangedEventArgs> ElementPropertyChanged
		{
			add { this._propertyChanged += value; }
			remove { this._propertyChanged -= value; }
		}

		VisualElement IVisualElementRenderer.Element => this.Element;

		VisualElementTracker IVisualElementRenderer.Tracker => tracker;

		public View View => this;

		/// <summary>
		/// No container view: the native wheel view itself is the only view.
		/// </summary>
		public ViewGroup ViewGroup => null;

		 private WheelPicker Element => element;

		 private void UpdateElement(WheelPicker value)
		 {
			 // Setting the same element again does nothing, so handlers are not attached twice.
			 if (element == value) return;

			 WheelPicker oldElement = element;
			 element = value;
			 OnElementChanged(new ElementChangedEventArgs<WheelPicker>(oldElement, element));
		 }

		void IEffectControlProvider.RegisterEffect(Effect effect)
		{
			// Effects get this view as their control and no container.
			new EffectTarget(this).RegisterEffect(effect);
		}

		void RequestReceived(object sender, PropertyRequestEventArgs e)
		{
			// The element asks for a wheel to spin to an item, and the event carries both indexes.
			Spin(e.WheelIndex, e.ItemIndex);
		}

		void UpdateItemsSimpleTemplates()
		{
			// Everything from the previous template set is dropped first: handlers are detached,
			// renderers disposed and keys restarted at 1. After that, keys left in old views' Tags
			// no longer match any renderer.
			foreach (var kvp in itemHandlers)
			{
				kvp.Key.PropertyChanged -= kvp.Value;
			}
			itemHandlers.Clear();
			foreach (var kvp in activeViewRenderers)
			{
				kvp.Value.Dispose();
			}
			activeViewRenderers.Clear();
			activeViewRendererIndex = 1;

			// The native wheel count must match the definitions, with no definitions counting as
			// zero. The message gets the definition count first, then WheelsCount.
			if (WheelsCount != (element.WheelDefinitions?.Count ?? 0))
				throw new Exception(string.Format(StringTable.GetString23(), element.WheelDefinitions?.Count ?? 0, WheelsCount));

			ItemAligns = element.GetItemAligns();
			ItemWidths = element.GetItemWidths();
			Alignments = element.GetAlignments();
			ItemHeights = element.GetItemHeights();
			IsWheelCircular = element.GetIsWheelCircular();

			var itemsTemplates = element.GetItemsTemplates();
			// Templates are set only when at least one wheel has one, else cleared. Wheels without a
			// template get a null factory.
			if (itemsTemplates != null && itemsTemplates.Any(o => o != null)) 
				this.ItemsSimpleTemplates = element.WheelDefinitions.Select(i => i.ItemTemplate == null ? null : new ItemFactoryDelegate(CreateItemView)).ToList();
			else
				this.ItemsSimpleTemplates = null;
		}
		
		private Android.Views.View CreateItemView(Context context, int wheelIndex, int itemIndex, View
		view, bool expanding, object item, Rect rect, MeasureItem measureItem)
		{
			// Only called for wheels whose definition has a template, because the others get a
			// null factory.
			var dataTemplate = this.element.WheelDefinitions[wheelIndex].ItemTemplate;

			var viewTag =  view?.Tag;
			// A recycled view whose Tag parses to a known key keeps its renderer, which is then
			// only rebound. E.g. the first two views created get Tags 1 and 2, and a view coming
			// back with Tag 2 reuses renderer 2.
			if (viewTag?.ToString() != null && int.TryParse(viewTag.ToString(), out var key) && this.activeViewRenderers.TryGetValue(key, out var renderer))
			{
				// The renderer key is stored in view.Tag
			}
			else
			{
				var content = (Xamarin.Forms.View)dataTemplate.CreateContent();
				// A template producing no content, or content with no renderer, yields null for
				// this item.
				if (content == null)
					return null;

				// Content that already has a renderer reuses it and gets no new handler.
				renderer = Platform.GetRenderer(content);

				if (renderer == null)
				{
					renderer = Platform.CreateRendererWithContext(content, context);
					if (renderer == null)
						return null;
					Platform.SetRenderer(content, renderer);

					renderer.View.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
					// A change after setup remeasures and relays out the item. Images wait until
					// loading has finished. The handler is kept so that it can be removed.
					renderer.Element.PropertyChanged += itemHandlers[renderer.Element] = (s, e) => {
						// The handler runs unless both of these hold: the sender is the element
						// now being bound, and the property is the one named by string 29.
						if (this._elementBeingBound != s || e.PropertyName != StringTable.GetString29())
						{
							if (s is Image im)
							{
								// Images lay out again only once loading has finished; other
								// elements lay out again on every handled change.
								if (im.IsLoading == false)
								{
									measureItem(renderer.View, true);
									this.LayoutRenderer(renderer);
								}
							}
							else
							{
								measureItem(renderer.View, true);
								this.LayoutRenderer(renderer);
							}
						}
					};
				}

				// Every renderer reaching this point gets a fresh key. The key is written to the
				// view's Tag so the reuse check above can find it.
				this.activeViewRenderers.Add(this.activeViewRendererIndex, renderer);
				renderer.View.Tag = this.activeViewRendererIndex++;
			}

			var ve = renderer.Element;
			this._elementBeingBound = ve;
			// Setting the binding context raises property changes, which the item handler filters
			// with _elementBeingBound.
			ve.BindingContext = item;
			// The pixel rectangle is turned into device-independent units before the Forms element
			// is laid out. Layouts are then forced to lay out their children too.
			ve.Layout(new Rectangle(0, 0, Context.FromPixels(rect.Width()), Context.FromPixels(rect.Height())));
			if (ve is Layout layout)
			{
				layout.ForceLayout();
			}

			// Cleared so later changes to this element are handled again.
			this._elementBeingBound = null;

			return renderer.View;
		}
		
		private void LayoutRenderer(IVisualElementRenderer renderer)
        {
            // Lays out the element again at the native view's current pixel size, converted to
            // device-independent units.
            renderer.Element.Layout(new Rectangle(0, 0, base.Context.FromPixels(renderer.View.Width), base.Context.FromPixels(renderer.View.Height)));
            if (renderer.Element is Layout layout)
                layout.ForceLayout();
        }

		/// <summary>
		/// Lets effects attach to a given control and container. Effects that are not a
		/// PlatformEffect are ignored.
		/// </summary>
		private class EffectTarget : IEffectControlProvider
		{
			private readonly View control;
			private readonly ViewGroup container;

			public EffectTarget(View control, ViewGroup container = null)
			{
				this.control = control;
				this.container = container;
			}

			public void RegisterEffect(Effect effect)
			{
				if (effect is PlatformEffect platformEffect)
				{
					platformEffect.SetControl(control);
					platformEffect.SetContainer(container);
				}
			}
		}
	}
}
