/*
 * Keeps a fill and a render-visibility set, re-raises their change notifications as its own
 * PropertyChanging and PropertyChanged events, and paints the fill over a given rectangle. Events
 * are forwarded under the name "Fill" or "RenderVisibility", so listeners see one object, not its
 * parts. The same event handlers must be unhooked from the old fill or visibility before either
 * field is replaced, and hooked onto the new one afterwards. Serialize and Deserialize write and
 * read the fill and then the visibility, in that order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// The background of a document, page or ruler: a fill drawn over a rectangle on the render
	/// devices it is visible on.
	/// </summary>
	[DefaultEvent("PropertyChanged")]
	[TypeConverter(typeof(IxdaLio.DrariRix.Design.BackgroundConverter))]
	public class Background : ICloneable, IDisposable, IInlineSerialization
	{
		#region Private fields

		/// <summary>
		/// Owned by this background: Clone replaces it and Dispose disposes it, so it is never
		/// shared with a clone.
		/// </summary>
		private FillProperties fill;
		private RenderVisibility visibility;
		private bool disposed;
		private bool deserializing;

		#endregion

		#region Events

		/// <summary>The PropertyChanged event, raised after a property of the background has changed.</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>The PropertyChanging event, raised before a property of the background changes.</summary>
		public event PropertyChangedEventHandler PropertyChanging;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a background with a fill of its own, visible by default on every device or on none.
		/// </summary>
		public Background(bool defaultVisibility)
		{
			fill = new FillProperties("Fill");
			fill.Localize(false);
			visibility = new RenderVisibility(defaultVisibility);
			// Hooking here is what makes edits to the fill or visibility reach this object's
			// subscribers.
			HookFillEvents();
			HookRenderVisibilityEvents();
		}

		/// <summary>
		/// Leaves the fill and visibility null; Deserialize fills them in and hooks their events.
		/// </summary>
		[Description("Constructor.")]
		private Background(StructuredDeserializationArchive archive)
		{
		}

		#endregion

		#region Public methods

		public object Clone()
		{
			Background clone = new Background(visibility.DefaultVisibility);
			// The constructor already gave the clone its own fill and hooked it, so that fill is
			// unhooked and disposed before the copies replace it. The events are then hooked onto
			// the copies.
			clone.UnhookFillEvents();
			clone.UnhookRenderVisibilityEvents();
			clone.fill.Dispose();
			clone.fill = (FillProperties)fill.Clone();
			clone.visibility = (RenderVisibility)visibility.Clone();
			clone.HookFillEvents();
			clone.HookRenderVisibilityEvents();
			return clone;
		}

		public void Dispose()
		{
			// Repeat calls do nothing. After disposal, Fill and RenderVisibility return null.
			if (!disposed)
			{
				// Unhooking has to happen before the fields are nulled, because the unhook methods
				// skip null fields and would leave the handlers attached.
				UnhookFillEvents();
				UnhookRenderVisibilityEvents();
				if (fill != null)
					fill.Dispose();
				fill = null;
				visibility = null;
				disposed = true;
			}
		}

		/// <summary>
		/// Fills the given rectangle (in world coordinates) with the background's fill.
		/// </summary>
		public void Render(IRenderEngine engine, Rectangle2D rect)
		{
			if (engine == null)
				throw new ArgumentNullException("engine");
			IRenderGraphics graphics = engine.Graphics;
			// Setting FillProperties changes the shared graphics state, so it is saved first and
			// restored in the finally block, even if the fill throws.
			IRenderGraphicsState savedRenderState = graphics.SaveState();
			try
			{
				graphics.FillProperties = fill;
				Rendering.FillRectangle(engine, rect);
			}
			finally
			{
				graphics.RestoreState(savedRenderState);
			}
		}

		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			archive.ReadVersion(1, 0, 0, 0);
			// The order must match Serialize. A missing or wrongly typed object is replaced by a
			// default, and the default visibility is true whatever the original constructor
			// argument was.
			fill = archive.ReadObject() as FillProperties;
			visibility = archive.ReadObject() as RenderVisibility;
			if (fill == null)
				fill = new FillProperties("Fill");
			if (visibility == null)
				visibility = new RenderVisibility(true);
			// Hooked only after both fields hold their final objects.
			HookFillEvents();
			HookRenderVisibilityEvents();
		}

		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			// The order written here is the order Deserialize reads back.
			archive.WriteVersion(1, 0, 0, 0);
			archive.WriteObject(fill);
			archive.WriteObject(visibility);
		}

		#endregion

		#region Private methods

		private void HookFillEvents()
		{
			if (fill != null)
			{
				fill.ValueChanging += new StylePropertyValueChangedEventHandler(OnFillChanging);
				fill.ValueChanged += new StylePropertyValueChangedEventHandler(OnFillChanged);
			}
		}

		private void UnhookFillEvents()
		{
			if (fill != null)
			{
				// A fresh delegate still removes the earlier subscription, because delegates
				// compare equal when their target and method match.
				fill.ValueChanging -= new StylePropertyValueChangedEventHandler(OnFillChanging);
				fill.ValueChanged -= new StylePropertyValueChangedEventHandler(OnFillChanged);
			}
		}

		private void HookRenderVisibilityEvents()
		{
			if (visibility != null)
			{
				visibility.PropertyChanging += new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanging);
				visibility.PropertyChanged += new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanged);
				visibility.CollectionChanging += new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanging);
				visibility.CollectionChanged += new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanged);
			}
		}

		private void UnhookRenderVisibilityEvents()
		{
			if (visibility != null)
			{
				visibility.PropertyChanging -= new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanging);
				visibility.PropertyChanged -= new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanged);
				visibility.CollectionChanging -= new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanging);
				visibility.CollectionChanged -= new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanged);
			}
		}

		/// <summary>
		/// Each forwarded pair keeps its order: the Changing event comes from the part's Changing
		/// event and Changed from Changed. Both property and collection changes of the visibility
		/// are reported as "RenderVisibility".
		/// </summary>
		private void OnFillChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangedEvent("Fill");
		}

		private void OnFillChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangingEvent("Fill");
		}

		private void OnRenderVisibilityCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangedEvent("RenderVisibility");
		}

		private void OnRenderVisibilityCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("RenderVisibility");
		}

		private void OnRenderVisibilityPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangedEvent("RenderVisibility");
		}

		private void OnRenderVisibilityPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("RenderVisibility");
		}

		private void RaisePropertyChangedEvent(string propertyName)
		{
			// With no subscribers the event is skipped rather than invoked on null.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private void RaisePropertyChangingEvent(string propertyName)
		{
			if (PropertyChanging != null)
				PropertyChanging(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the deserializing flag.
		/// </summary>
		[Browsable(false)]
		public bool Deserializing
		{
			get { return deserializing; }
			set { deserializing = value; }
		}

		/// <summary>
		/// Gets the fill drawn as the background.
		/// </summary>
		[Category("Appearance")]
		[Description("The fill drawn as the background.")]
		public FillProperties Fill
		{
			get { return fill; }
		}

		/// <summary>
		/// Gets the render devices the background is drawn on.
		/// </summary>
		[Category("Appearance")]
		[Description("The render devices the background is drawn on.")]
		public RenderVisibility RenderVisibility
		{
			get { return visibility; }
		}

		#endregion
	}
}
