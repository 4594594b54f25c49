using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using IxdaLio.ToolBox.Design;
using IxdaLio.DrariRix;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// The Border class defines a border that can be rendered around any document object.
	/// </summary>
	[DefaultProperty("Color")]
	[TypeConverter(typeof(BorderConverter))]
	[DefaultEvent("PropertyChanged")]
	public sealed class Border : ICloneable, IDisposable, IInlineSerialization
	{
		#region Fields

		private OutlineProperties all;
		private OutlineProperties bottom;
		private Color color;
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;
		private bool disposed;
		private OutlineProperties left;
		private OutlineProperties right;
		private static OutlineProperties SolidOutlineProperties;
		private OutlineProperties top;
		private BorderType type;
		private RenderVisibility visibility;

		#endregion

		#region Events

		///<summary>The PropertyChanged event, raised after any object property value has been changed.</summary>
		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>The PropertyChanging event, raised when any object property value is about to be changed.</summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler PropertyChanging;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes the instance shared by all predefined border types. Render overwrites its
		/// dash style, weight and color before each use.
		/// </summary>
		static Border()
		{
			// Initializes the common solid outline.
			SolidOutlineProperties = new OutlineProperties();
			SolidOutlineProperties.Localize(false);
			SolidOutlineProperties.DashStyle = LineDashStyle.Dot;
			SolidOutlineProperties.JoinStyle = LineJoinStyle.Square;	
			SolidOutlineProperties.EnableAntialiasing = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public Border()
		{
			color = Color.Black;
			visibility = new RenderVisibility(true);

			// In a new border all side fields are still null, so only the RenderVisibility hook
			// attaches anything here.
			HookLeftSideOutlinePropertiesEvents();
			HookTopSideOutlinePropertiesEvents();
			HookRightSideOutlinePropertiesEvents();
			HookBottomSideOutlinePropertiesEvents();
			HookAllSidesOutlinePropertiesEvents();
			HookRenderVisibilityEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		private Border(StructuredDeserializationArchive archive)
		{
			// No handlers are hooked here because every side field is still null. Deserialize
			// hooks them after reading the fields.
			color = Color.Black;
			visibility = new RenderVisibility(true);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="defaultVisibility">Default visibility state for the render visibility.</param>
		public Border(bool defaultVisibility)
		{
			color = Color.Black;
			visibility = new RenderVisibility(true);
			visibility = new RenderVisibility(defaultVisibility);
			
			HookLeftSideOutlinePropertiesEvents();
			HookTopSideOutlinePropertiesEvents();
			HookRightSideOutlinePropertiesEvents();
			HookBottomSideOutlinePropertiesEvents();
			HookAllSidesOutlinePropertiesEvents();
			HookRenderVisibilityEvents();
		}

		#endregion

		#region Public interface
		/// <summary>
		/// Returns the border size on all sides in all directions.  This is used to figure out
		/// how much offset to apply to a cell's rectangle when rendering the border, and also
		/// how much of a buffer to leave in the cell between the cell's contents and the
		/// interior edge of the border when rendering a cell in a table.
		/// </summary>
		/// <returns>A <see cref="Margins2D"/> object representing the border size on all sides.</returns>
		public Margins2D CalculateBorderSize()
		{
			// Starts empty, so any side whose properties are null contributes no size.
			Margins2D size = Margins2D.Empty;
		
			if (this.Type == BorderType.CustomAllSame)
			{
				// All is created on demand for CustomAllSame, so this is null only after Dispose.
				// In that case the size stays empty.
				if (this.All != null)
				{
					MeasurementUnit weight = this.All.Weight.Weight;
					size = new Margins2D(weight, weight, weight, weight);
				}

				return size;
			}
			else if (this.Type == BorderType.CustomIndividual)
			{
				// Reading each side under CustomIndividual creates its default properties if they
				// do not exist yet, so this check only fails after Dispose.
				if (this.Left != null)
				{
					size.Left = new MeasurementUnit(this.Left.Weight.Weight.Value, this.Left.Weight.Weight.UnitType);
				}

				if (this.Top != null)
				{
					size.Top = this.Top.Weight.Weight;
				}

				if (this.Right != null)
				{
					size.Right = this.Right.Weight.Weight;
				}

				if (this.Bottom != null)
				{
					size.Bottom = this.Bottom.Weight.Weight;
				}

				return size;
			}
			else if (this.Type == BorderType.None)
			{
				return Margins2D.Empty;
			}
			else if (this.Type == BorderType.Solid || this.Type == BorderType.Dashed || this.Type == BorderType.Dotted || this.Type == BorderType.Inset || this.Type == BorderType.Outset)
			{
				LineWeight weight = new LineWeight(LineWeightType.Normal);
				MeasurementUnit unit = weight.Weight;
				return new Margins2D(unit, unit, unit, unit);
			}
			else if (this.Type == BorderType.Double)
			{
				LineWeight weight = new LineWeight(LineWeightType.Thick);
				MeasurementUnit unit = weight.Weight;
				return new Margins2D(unit, unit, unit, unit);
			}
			else
			{
				// Any BorderType not listed above throws here, and the same set throws in Render.
				// A new enum value needs a case in both methods.
				throw new NotImplementedException(string.Format("Support for BorderType.{0} not implemented", this.Type));
			}
		}

		///<summary>Returns a clone of the current object.</summary>
		///<returns>A new object that is a copy of the current instance.</returns>
		public object Clone()
		{
			// Type and color are copied through the fields, so the clone raises no change events
			// while it is being built. The constructor already gives the clone a default visible
			// RenderVisibility, which is kept when this border has none.
			Border temp = new Border();
			temp.type = this.type;
			temp.color = color;

			if (all != null)
			{
				if (temp.all != null)
				{
					temp.all.Dispose();
				}

				temp.all = (OutlineProperties) all.Clone();
			}

			if (left != null)
			{
				if (temp.left != null)
				{
					temp.left.Dispose();
				}

				temp.left = (OutlineProperties) left.Clone();
			}

			if (top != null)
			{
				if (temp.top != null)
				{
					temp.top.Dispose();
				}

				temp.top = (OutlineProperties) top.Clone();
			}

			if (right != null)
			{
				if (temp.right != null)
				{
					temp.right.Dispose();
				}

				temp.right = (OutlineProperties) right.Clone();
			}

			if (bottom != null)
			{
				if (temp.bottom != null)
				{
					temp.bottom.Dispose();
				}

				temp.bottom = (OutlineProperties) bottom.Clone();
			}

			if (visibility != null)
			{
				temp.visibility = (RenderVisibility) visibility.Clone();
			}

			// Hooks are attached only after all cloned parts are assigned, so the handlers bind to
			// the clone's own objects rather than to this border's.
			temp.HookLeftSideOutlinePropertiesEvents();
			temp.HookTopSideOutlinePropertiesEvents();
			temp.HookRightSideOutlinePropertiesEvents();
			temp.HookBottomSideOutlinePropertiesEvents();
			temp.HookAllSidesOutlinePropertiesEvents();
			temp.HookRenderVisibilityEvents();

			return temp;
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		/// <param name="archive">StructuredDeserializationArchive used to read all serialized fields from XML.</param>
		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			// Read the base version.
			// This class was first introduced when reading VERSION 2.0.0.0 DrariRix documents.
			archive.ReadVersion(1, 0, 0, 0);

			// Type
			type = (BorderType) archive.ReadInt32();

			// Color
			color = archive.ReadColor();

			// OutlineProperties
			left = archive.ReadObject() as OutlineProperties;
			right = archive.ReadObject() as OutlineProperties;
			top = archive.ReadObject() as OutlineProperties;
			bottom = archive.ReadObject() as OutlineProperties;
			// Using "as" turns a missing object or an object of another type into null. Under a
			// matching Type, the getters then create defaults on first access.
			all = archive.ReadObject() as OutlineProperties;

			//RenderVisibility
			visibility = archive.ReadObject() as RenderVisibility;

			// Handlers are attached only after every field has been read, so each hook sees the
			// final instance.
			HookLeftSideOutlinePropertiesEvents();
			HookTopSideOutlinePropertiesEvents();
			HookRightSideOutlinePropertiesEvents();
			HookBottomSideOutlinePropertiesEvents();
			HookAllSidesOutlinePropertiesEvents();
			HookRenderVisibilityEvents();
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				// Unhooking has to come before the fields are disposed and set to null. The unhook
				// helpers only act on non-null fields, so the handlers would otherwise stay
				// attached.
				UnhookLeftSideOutlinePropertiesEvents();
				UnhookTopSideOutlinePropertiesEvents();
				UnhookRightSideOutlinePropertiesEvents();
				UnhookBottomSideOutlinePropertiesEvents();
				UnhookAllSidesOutlinePropertiesEvents();
				UnhookRenderVisibilityEvents();

				if (left != null)
				{
					left.Dispose();
					left = null;
				}

				if (right != null)
				{
					right.Dispose();
					right = null;
				}

				if (top != null)
				{
					top.Dispose();
					top = null;
				}

				if (bottom != null)
				{
					bottom.Dispose();
					bottom = null;
				}

				if (all != null)
				{
					all.Dispose();
					all = null;
				}
				visibility = null;
			}
			// Once this is set, the lazy getters for All, Left, Top, Right and Bottom never create
			// new properties, so they return null after disposal.
			disposed = true;
		}

		/// <summary>
		/// This method handles all the details for rendering a border on a device.
		/// </summary>
		/// <param name="engine">IRenderEngine interface passed in to the render method.</param>
		/// <param name="rect">The rectangle defines the rectangular boundary used for rendering the border.</param>
		public void Render(IRenderEngine engine, Rectangle2D rect)
		{
			// The lock is taken on this instance only.
			lock (this)
			{
				IRenderGraphics graphics = engine.Graphics;
				// The state is saved so that the outline properties assigned below do not carry
				// over to later drawing on the same graphics.
				IRenderGraphicsState state = graphics.SaveState();

				if (this.Type == BorderType.CustomAllSame)
				{
					if (this.All != null)
					{
						graphics.OutlineProperties = this.All;
						graphics.DrawRectangle(rect.ToRectangleF(graphics.UnitType));
					}
				}
				else if (this.Type == BorderType.CustomIndividual)
				{
					// Top: Use the top properties, or the all properties if the top are undefined.
					graphics.OutlineProperties = (this.Top == null) ? this.All : this.Top;
					if (graphics.OutlineProperties != null)
					{
						// Sides are drawn clockwise: top, right, bottom, left. Each segment starts
						// where the previous one ended.
						Point2D point1 = new Point2D(rect.Left, rect.Top);
						Point2D point2 = new Point2D(rect.Right, rect.Top);
						graphics.DrawLine(point1.ToPointF(graphics.UnitType), point2.ToPointF(graphics.UnitType));
					}

					// Right: Use the right properties, or the all properties if the right are undefined.
					graphics.OutlineProperties = (this.Right == null) ? this.All : this.Right;
					if (graphics.OutlineProperties != null)
					{
						Point2D point1 = new Point2D(rect.Right, rect.Top);
						Point2D point2 = new Point2D(rect.Right, rect.Bottom);
						graphics.DrawLine(point1.ToPointF(graphics.UnitType), point2.ToPointF(graphics.UnitType));
					}

					// Bottom: Use the bottom properties, or the all properties if the bottom are undefined.
					graphics.OutlineProperties = (this.Bottom == null) ? this.All : this.Bottom;
					if (graphics.OutlineProperties != null)
					{
						Point2D point1 = new Point2D(rect.Right, rect.Bottom);
						Point2D point2 = new Point2D(rect.Left, rect.Bottom);
						graphics.DrawLine(point1.ToPointF(graphics.UnitType), point2.ToPointF(graphics.UnitType));
					}

					// Left: Use the left properties, or the all properties if the left are undefined.
					graphics.OutlineProperties = (this.Left == null) ? this.All : this.Left;
					if (graphics.OutlineProperties != null)
					{
						Point2D point1 = new Point2D(rect.Left, rect.Bottom);
						Point2D point2 = new Point2D(rect.Left, rect.Top);
						graphics.DrawLine(point1.ToPointF(graphics.UnitType), point2.ToPointF(graphics.UnitType));
					}
				}
				else
				{
					// This static instance is shared by every Border and keeps whatever the
					// previous render left on it. Each case below must therefore set every
					// property it relies on, and the color is reassigned here on every call.
					OutlineProperties outlineProperties = Border.SolidOutlineProperties;
					outlineProperties.Color = this.Color;
					outlineProperties.CompoundStyle = LineCompoundStyle.OneLine;

					switch (this.Type)
					{
						case BorderType.None:
							break;
						case BorderType.Solid:
							outlineProperties.DashStyle = LineDashStyle.Solid;
							outlineProperties.Weight = new LineWeight(LineWeightType.Normal);
							graphics.OutlineProperties = outlineProperties;
							graphics.DrawRectangle(rect.ToRectangleF(graphics.UnitType));
							break;
						case BorderType.Double:
							outlineProperties.DashStyle = LineDashStyle.Solid;
							outlineProperties.CompoundStyle = LineCompoundStyle.TwoLines;
							outlineProperties.Weight = new LineWeight(LineWeightType.Thick);
							graphics.OutlineProperties = outlineProperties;
							graphics.DrawRectangle(rect.ToRectangleF(graphics.UnitType));
							break;
						case BorderType.Dashed:
							outlineProperties.DashStyle = LineDashStyle.Dash;
							outlineProperties.Weight = new LineWeight(LineWeightType.Normal);
							graphics.OutlineProperties = outlineProperties;
							graphics.DrawRectangle(rect.ToRectangleF(graphics.UnitType));
							break;
						case BorderType.Dotted:
							outlineProperties.DashStyle = LineDashStyle.Dot;
							outlineProperties.Weight = new LineWeight(LineWeightType.Normal);
							graphics.OutlineProperties = outlineProperties;
							graphics.DrawRectangle(rect.ToRectangleF(graphics.UnitType));
							break;
						case BorderType.Outset:
							outlineProperties.DashStyle = LineDashStyle.Solid;
							outlineProperties.Weight = new LineWeight(LineWeightType.Normal);
							// Outset draws the left and top edges light and the right and bottom
							// edges dark.
							graphics.OutlineProperties = outlineProperties;

							// The light side
							outlineProperties.Color = ControlPaint.LightLight(this.Color);
							this.RenderOutsetInsetLightSide(rect, graphics);

							// The dark side
							outlineProperties.Color = ControlPaint.Dark(this.Color);
							this.RenderOutsetInsetDarkSide(rect, graphics);

							break;
						case BorderType.Inset:
							outlineProperties.DashStyle = LineDashStyle.Solid;
							outlineProperties.Weight = new LineWeight(LineWeightType.Normal);
							graphics.OutlineProperties = outlineProperties;

							// The dark side
							outlineProperties.Color = ControlPaint.Dark(this.Color);
							// This helper draws the left edge from bottom to top, then the top
							// edge, whatever color is currently set.
							this.RenderOutsetInsetLightSide(rect, graphics);

							// The light side
							outlineProperties.Color = ControlPaint.LightLight(this.Color);
							this.RenderOutsetInsetDarkSide(rect, graphics);

							break;
						default:
							throw new NotImplementedException(string.Format("Support for BorderType.{0} not implemented", this.Type));
					}
				}
				graphics.RestoreState(state);
			}
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		/// <param name="archive">StructuredSerializationArchive used to serialize all fields.</param>
		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			// Write the base version.
			// This class was first introduced when writing VERSION 2.0.0.0 DrariRix documents.
			archive.WriteVersion(1, 0, 0, 0);

			// Type
			archive.Write((int)this.type);

			// Color
			archive.Write(color);

			// OutlineProperties
			archive.WriteObject(left);
			archive.WriteObject(right);
			archive.WriteObject(top);
			archive.WriteObject(bottom);
			archive.WriteObject(all);

			// RenderVisibility
			archive.WriteObject(visibility);
		}
		#endregion

		#region Private methods

		private void HookAllSidesOutlinePropertiesEvents()
		{
			if (this.all != null)
			{
				this.all.ValueChanging += new StylePropertyValueChangedEventHandler(this.OnAllSidesOutlinePropertiesChanging);
				this.all.ValueChanged += new StylePropertyValueChangedEventHandler(this.OnAllSidesOutlinePropertiesChanged);
			}
		}

		private void HookBottomSideOutlinePropertiesEvents()
		{
			if (this.bottom != null)
			{
				this.bottom.ValueChanging += new StylePropertyValueChangedEventHandler(this.OnBottomSideOutlinePropertiesChanging);
				this.bottom.ValueChanged += new StylePropertyValueChangedEventHandler(this.OnBottomSideOutlinePropertiesChanged);
			}
		}

		private void HookLeftSideOutlinePropertiesEvents()
		{
			if (this.left != null)
			{
				this.left.ValueChanging += new StylePropertyValueChangedEventHandler(this.OnLeftSideOutlinePropertiesChanging);
				this.left.ValueChanged += new StylePropertyValueChangedEventHandler(this.OnLeftSideOutlinePropertiesChanged);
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

		private void HookRightSideOutlinePropertiesEvents()
		{
			if (this.right != null)
			{
				this.right.ValueChanging += new StylePropertyValueChangedEventHandler(this.OnRightSideOutlinePropertiesChanging);
				this.right.ValueChanged += new StylePropertyValueChangedEventHandler(this.OnRightSideOutlinePropertiesChanged);
			}
		}

		private void HookTopSideOutlinePropertiesEvents()
		{
			if (this.top != null)
			{
				this.top.ValueChanging += new StylePropertyValueChangedEventHandler(this.OnTopSideOutlinePropertiesChanging);
				this.top.ValueChanged += new StylePropertyValueChangedEventHandler(this.OnTopSideOutlinePropertiesChanged);
			}
		}

		/// <summary>
		/// These are the defaults for a side created on demand: solid, square joins, black,
		/// antialiased. The shadow color is gray with alpha 128 out of 255, about half opaque.
		/// </summary>
		private void InitializeOutlineProperties(OutlineProperties properties)
		{
			properties.Localize(false);
			properties.DashStyle = LineDashStyle.Solid;
			properties.JoinStyle = LineJoinStyle.Square;
			properties.Color = Color.Black;
			properties.EnableAntialiasing = true;
			properties.ShadowColor = Color.FromArgb(128, Color.Gray);
		}

		/// <summary>
		/// A change inside the All properties is reported as a change of the All property itself.
		/// The other side handlers map to Left, Top, Right and Bottom in the same way.
		/// </summary>
		private void OnAllSidesOutlinePropertiesChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangedEvent("All");
		}

		private void OnAllSidesOutlinePropertiesChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangingEvent("All");
		}

		private void OnBottomSideOutlinePropertiesChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangedEvent("Bottom");
		}

		private void OnBottomSideOutlinePropertiesChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangingEvent("Bottom");
		}

		private void OnLeftSideOutlinePropertiesChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangedEvent("Left");
		}

		private void OnLeftSideOutlinePropertiesChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangingEvent("Left");
		}

		/// <summary>
		/// Both collection and property changes in RenderVisibility are reported under the single
		/// name RenderVisibility.
		/// </summary>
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

		private void OnRightSideOutlinePropertiesChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangedEvent("Right");
		}

		private void OnRightSideOutlinePropertiesChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangingEvent("Right");
		}

		private void OnTopSideOutlinePropertiesChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangedEvent("Top");
		}

		private void OnTopSideOutlinePropertiesChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangingEvent("Top");
		}

		private void RaisePropertyChangedEvent(string propertyName)
		{
			// Notifications are suppressed while Deserializing is true. Deserialize itself does
			// not set the flag, so a caller has to set and clear it.
			if (!Deserializing && PropertyChanged != null)
			{
				PropertyChangedEventArgs ee = new PropertyChangedEventArgs(propertyName);	
				PropertyChanged(this, ee);
			}
		}

		private void RaisePropertyChangingEvent(string propertyName)
		{
			if (!Deserializing && PropertyChanging != null)
			{
				PropertyChangedEventArgs ee = new PropertyChangedEventArgs(propertyName);	
				PropertyChanging(this, ee);
			}
		}

		private void UnhookAllSidesOutlinePropertiesEvents()
		{
			if (this.all != null)
			{
				// Removing a newly created delegate works because delegates with the same target
				// and method compare equal.
				this.all.ValueChanging -= new StylePropertyValueChangedEventHandler(this.OnAllSidesOutlinePropertiesChanging);
				this.all.ValueChanged -= new StylePropertyValueChangedEventHandler(this.OnAllSidesOutlinePropertiesChanged);
			}
		}

		private void UnhookBottomSideOutlinePropertiesEvents()
		{
			if (this.bottom != null)
			{
				this.bottom.ValueChanging -= new StylePropertyValueChangedEventHandler(this.OnBottomSideOutlinePropertiesChanging);
				this.bottom.ValueChanged -= new StylePropertyValueChangedEventHandler(this.OnBottomSideOutlinePropertiesChanged);
			}
		}

		private void UnhookLeftSideOutlinePropertiesEvents()
		{
			if (this.left != null)
			{
				this.left.ValueChanging -= new StylePropertyValueChangedEventHandler(this.OnLeftSideOutlinePropertiesChanging);
				this.left.ValueChanged -= new StylePropertyValueChangedEventHandler(this.OnLeftSideOutlinePropertiesChanged);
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

		private void UnhookRightSideOutlinePropertiesEvents()
		{
			if (this.right != null)
			{
				this.right.ValueChanging -= new StylePropertyValueChangedEventHandler(this.OnRightSideOutlinePropertiesChanging);
				this.right.ValueChanged -= new StylePropertyValueChangedEventHandler(this.OnRightSideOutlinePropertiesChanged);
			}
		}

		private void UnhookTopSideOutlinePropertiesEvents()
		{
			if (this.top != null)
			{
				this.top.ValueChanging -= new StylePropertyValueChangedEventHandler(this.OnTopSideOutlinePropertiesChanging);
				this.top.ValueChanged -= new StylePropertyValueChangedEventHandler(this.OnTopSideOutlinePropertiesChanged);
			}
		}

		/// <summary>
		/// This is only a helper function for render function.
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="graphics"></param>
		private void RenderOutsetInsetLightSide(Rectangle2D rect, IRenderGraphics graphics)
		{
			Point2D point1 = new Point2D(rect.Left, rect.Bottom);
			Point2D point2 = new Point2D(rect.Left, rect.Top);
			graphics.DrawLine(point1.ToPointF(graphics.UnitType), point2.ToPointF(graphics.UnitType));
			
			point1 = new Point2D(rect.Left, rect.Top);
			point2 = new Point2D(rect.Right, rect.Top);
			graphics.DrawLine(point1.ToPointF(graphics.UnitType), point2.ToPointF(graphics.UnitType));
		}

		/// <summary>
		/// This is only a helper function for render function.
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="graphics"></param>
		private void RenderOutsetInsetDarkSide(Rectangle2D rect, IRenderGraphics graphics)
		{
			// Draws the right edge from top to bottom, then the bottom edge from right to left.
			Point2D point1 = new Point2D(rect.Right, rect.Top);
			Point2D point2 = new Point2D(rect.Right, rect.Bottom);
			graphics.DrawLine(point1.ToPointF(graphics.UnitType), point2.ToPointF(graphics.UnitType));
		
			point1 = new Point2D(rect.Right, rect.Bottom);
			point2 = new Point2D(rect.Left, rect.Bottom);		
			graphics.DrawLine(point1.ToPointF(graphics.UnitType), point2.ToPointF(graphics.UnitType));
		}

		#endregion

		#region Properties

		/// <summary>
		/// Defines how all sides of the border are rendered. Used only when Border.Type is CustomAllSame.
		/// </summary>
		/// <value>A <see cref="OutlineProperties"/> value.</value>
		[Description("Defines how all sides of the border are rendered. Used only when Border.Type is CustomAllSame.")]
		[TypeConverter(typeof(BorderOutlinePropertiesConverter))]
		[Hookable(true)]
		public OutlineProperties All 
		{
			get 
			{
				if (this.Type == BorderType.CustomAllSame)
				{
					// The default properties are created on first read only while Type is
					// CustomAllSame and the border is not disposed. Under any other type this
					// returns whatever was set or deserialized, possibly null.
					if (all == null && !disposed)
					{
						all = new OutlineProperties("All");
						this.InitializeOutlineProperties(all);
						this.HookAllSidesOutlinePropertiesEvents();
					}
				}

				return this.all;
			}
		}
		
		/// <summary>
		/// Defines how the bottom side of the border is rendered. Used only when Border.Type is CustomIndividual.
		/// </summary>
		/// <value>A <see cref="OutlineProperties"/> value.</value>
		[Description("Defines how the bottom side of the border is rendered. Used only when Border.Type is CustomIndividual.")]
		[TypeConverter(typeof(BorderOutlinePropertiesConverter))]
		[Hookable(true)]
		public OutlineProperties Bottom 
		{
			get 
			{
				if (this.Type == BorderType.CustomIndividual)
				{
					if (bottom == null && !disposed)
					{
						this.bottom = new OutlineProperties("Bottom");
						this.InitializeOutlineProperties(this.bottom);
						this.HookBottomSideOutlinePropertiesEvents();
					}
				}

				return this.bottom;
			}
		}

		/// <summary>
		/// Defines the color used when rendering the border, unless the Border.Type property value is set to either CustomAllSame or CustomIndividual. In the case of CustomAllSame the Border.All property defines the color for each border side. When the CustomIndividual style is used then the Border.Left, Border.Right, Border.Top, and Border.Bottom properties define the color of each individual border side.
		/// </summary>
		/// <value>A <see cref="Color"/> value.</value>
		[Description("Defines the color used when rendering the border, unless the Border.Type property value is set to either CustomAllSame or CustomIndividual. In the case of CustomAllSame the Border.All property defines the color for each border side. When the CustomIndividual style is used then the Border.Left, Border.Right, Border.Top, and Border.Bottom properties define the color of each individual border side.")]
		[Editor(typeof(ExtendedColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Recordable(true)]
		public Color Color 
		{
			get 
			{
				return color;
			}
			set 
			{
				// Assigning the current value raises neither event. The Changing event fires
				// before the field changes and the Changed event fires after it.
				if (color!=value)
				{
					RaisePropertyChangingEvent("Color");
					color = value;
					RaisePropertyChangedEvent("Color");
				}
			}
		}

		/// <summary>
		/// The deserializing flag for the object.
		/// </summary>
		/// <value>A Boolean value.</value>
		[Description("The deserializing flag for the object.")]
		[Browsable(false)]
		public bool Deserializing 
		{
			get 
			{
				return deserializing;
			}
			set 
			{
				deserializing = value;
			}
		}

		/// <summary>
		///  Defines how the left side of the border is rendered. Used only when Border.Type is CustomIndividual.
		/// </summary>
		/// <value>A <see cref="OutlineProperties"/> value.</value>
		[Description("Defines how the left side of the border is rendered. Used only when Border.Type is CustomIndividual.")]
		[TypeConverter(typeof(BorderOutlinePropertiesConverter))]
		[Hookable(true)]
		public OutlineProperties Left 
		{
			get 
			{
				if (this.Type == BorderType.CustomIndividual)
				{
					if (left == null && !disposed)
					{
						this.left = new OutlineProperties("Left");
						this.InitializeOutlineProperties(this.left);
						this.HookLeftSideOutlinePropertiesEvents();
					}
				}

				return this.left;
			}
		}

		/// <summary>
		/// A set of flags that define whether the border needs to be rendered on various output devices.
		/// </summary>
		/// <value>A RenderVisibility value.</value>
		[Description("A set of flags that define whether the border needs to be rendered on various output devices.")]
		[Hookable(true)]
		public RenderVisibility RenderVisibility 
		{
			get 
			{
				return this.visibility;
			}
		}

		/// <summary>
		/// Defines how the right side of the border is rendered. Used only when Border.Type is CustomIndividual.
		/// </summary>
		/// <value>A <see cref="OutlineProperties"/> value.</value>
		[Description("Defines how the right side of the border is rendered. Used only when Border.Type is CustomIndividual.")]
		[TypeConverter(typeof(BorderOutlinePropertiesConverter))]
		[Hookable(true)]
		public OutlineProperties Right 
		{
			get 
			{
				if (this.Type == BorderType.CustomIndividual)
				{
					if (right == null && !disposed)
					{
						this.right = new OutlineProperties("Right");
						this.InitializeOutlineProperties(this.right);
						this.HookRightSideOutlinePropertiesEvents();
					}
				}

				return this.right;
			}
		}

		/// <summary>
		/// Defines how top side of the border is rendered. Used only when Border.Type is CustomIndividual.
		/// </summary>
		/// <value>A <see cref="OutlineProperties"/> value.</value>
		[Description("Defines how top side of the border is rendered. Used only when Border.Type is CustomIndividual.")]
		[TypeConverter(typeof(BorderOutlinePropertiesConverter))]
		[Hookable(true)]
		public OutlineProperties Top 
		{
			get 
			{
				if (this.Type == BorderType.CustomIndividual)
				{
					if (top == null && !disposed)
					{
						this.top = new OutlineProperties("Top");
						this.InitializeOutlineProperties(this.top);
						this.HookTopSideOutlinePropertiesEvents();
					}
				}

				return this.top;
			}
		}

        /// <summary>
		/// The border type can be set to any predefined rendering style such as Solid or Dotted. These styles will result in a border using a pen with a normal weight and color defined by the Border.Color property. If this property is set to CustomAllSame then the Border.All property is used to define how all border sides are drawn. If this property is set to CustomIndividual then the Border.Left, Border.Right, Border.Top, and Border.Bottom properties are used to define how each individual border side is drawn.
		/// </summary>
		/// <value>A <see cref="BorderType"/> enumeration.</value>
        [Description("The border type can be set to any predefined rendering style such as Solid or Dotted. These styles will result in a border using a pen with a normal weight and color defined by the Border.Color property. If this property is set to CustomAllSame then the Border.All property is used to define how all border sides are drawn. If this property is set to CustomIndividual then the Border.Left, Border.Right, Border.Top, and Border.Bottom properties are used to define how each individual border side is drawn.")]
		[RefreshProperties(RefreshProperties.All)]
		[Recordable(true)]
        public BorderType Type
		{
            get
			{
                return type;
			}
            set
			{
                if (this.type!=value)
				{
					// The Changing event fires before assignment and the Changed event after it.
					// Equal values raise nothing.
					RaisePropertyChangingEvent("Type");
					this.type = value;
					RaisePropertyChangedEvent("Type");
				}
			}
		}
		#endregion
	}

	
}
