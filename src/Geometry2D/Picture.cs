using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using IxdaLio.ToolBox.Design;

namespace IxdaLio.DrariRix.Geometry2D
{
	/// <summary>
	/// 	<para>Represents a bitmap picture in the CAD DOM data model.</para>
	/// </summary>
	[DefaultEvent("PropertyChanged")]
	[DefaultProperty("BoundingRectangle")]
	[TypeConverter(typeof(PictureConverter))]
	public class Picture : IGeometry2DPrimitive, IGeometryPrimitive, ICloneable, IDisposable, IInlineSerialization, IPreviewImageProvider
	{
		#region Attributes

		// the bounding rectangle of the picture
		private Rectangle2D boundingRect;

		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;

		// the disposed flag for dispose operation
		private bool disposed;

		// the bitmap image for the picture
		private ImageDescriptor image;

		// the opacity value of the picture
		private Single opacity;

		#endregion

		#region Events

		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler PropertyChanged;

		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler PropertyChanging;

		#endregion

		#region Constructors

		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="Picture"/> class.</para>
		/// </summary>
		public Picture()
		{
			// No image and an empty rectangle, so IsEmpty is true.
			opacity = 1.0f;
			image = null;
			boundingRect = Rectangle2D.Empty;
		}

		/// <summary>
		/// 	<para>Constructor.</para>
		/// </summary>
		[Description("Constructor.")]
		private Picture(StructuredDeserializationArchive archive)
		{
			// Only the opacity default is set here; Deserialize assigns the image, rectangle and
			// opacity.
			opacity = 1.0f;
		}

		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="Picture"/> class.</para>
		/// </summary>
		/// <param name="source">The picture bits as byte array.</param>
		/// <param name="boundingRect">The bounding rectangle of the <see cref="Picture"/>.</param>
		/// <param name="opacity">The opacity of the picture from 1.0 for opaque to 0 for full transparency.</param>
		public Picture(Byte[] source, Rectangle2D boundingRect, Single opacity)
		{
			this.opacity = 1.0f;

			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			// The byte array is cloned so later changes to the caller's array do not alter this
			// picture.
			image = new ImageDescriptor(source.Clone() as Byte[]);
			HookImage();
			// Fields are set directly, so constructing a picture raises no change events.
			this.boundingRect = boundingRect;
			this.opacity = opacity;
		}

		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="Picture"/> class.</para>
		/// </summary>
		/// <param name="descriptor">Descriptor of the picture.</param>
		/// <param name="boundingRect">The bounding rectangle of the <see cref="Picture"/>.</param>
		/// <param name="opacity">The opacity of the picture from 1.0 for opaque to 0 for full transparency.</param>
		public Picture(ImageDescriptor descriptor, Rectangle2D boundingRect, Single opacity)
		{
			this.opacity = 1.0f;

			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			// The picture holds and hooks its own clone, not the caller's descriptor.
			image = descriptor.Clone() as ImageDescriptor;
			HookImage();
			this.boundingRect = boundingRect;
			this.opacity = opacity;
		}

		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="Picture"/> class.</para>
		/// </summary>
		/// <param name="image"><see cref="System.Drawing.Image"/> for bitmap picture.</param>
		/// <param name="boundingRect">The bounding rectangle of the <see cref="Picture"/>.</param>
		/// <param name="opacity">The opacity of the picture from 1.0 for opaque to 0 for full transparency.</param>
		public Picture(System.Drawing.Image image, Rectangle2D boundingRect, Single opacity)
		{
			this.opacity = 1.0f;

			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			// The image is cloned so disposing or changing the caller's image does not affect this
			// picture.
			this.image = new ImageDescriptor(image.Clone() as System.Drawing.Image);
			HookImage();
			this.boundingRect = boundingRect;
			this.opacity = opacity;
		}

		#endregion

		#region Methods

		/// <summary>
		/// 	<para>Adds this <see cref="Picture"/> object to a specified <see cref="GraphicsPath"/> object.</para>
		/// </summary>
		/// <param name="path">The <see cref="GraphicsPath"/> this <see cref="Picture"/> object will be added to.</param>
		/// <param name="unitType">The <see cref="MeasurementUnitType"/> for the <see cref="GraphicsPath"/>.</param>
		/// <exception cref="ArgumentNullException">Thrown, when <paramref name="path"/> is <see langword="null"/>.</exception>
		public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
		{
			AddToGraphicsPath(path, unitType, false);
		}

		/// <summary>
		/// 	<para>Adds this <see cref="Picture"/> object to a specified <see cref="GraphicsPath"/> object.</para>
		/// </summary>
		/// <param name="path">The <see cref="GraphicsPath"/> this <see cref="Picture"/> object will be added to.</param>
		/// <param name="unitType">The <see cref="MeasurementUnitType"/> for the <see cref="GraphicsPath"/>.</param>
		/// <param name="flatten">Not used for the picture.</param>
		/// <exception cref="ArgumentNullException">Thrown, when <paramref name="path"/> is <see langword="null"/>.</exception>
		public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, Boolean flatten)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			// Only the bounding rectangle contributes to the path; flatten is passed on to it
			// unchanged.
			boundingRect.AddToGraphicsPath(path, unitType, flatten);
		}

		/// <summary>
		/// 	<para>Creates a new <see cref="Picture"/> that is a copy of the current instance.</para>
		/// </summary>
		/// <returns>A new <see cref="Picture"/> that is a copy of this instance.</returns>
		public Object Clone()
		{
			// The clone starts with no event subscribers; only image, rectangle and opacity are
			// carried over.
			Picture clone = new Picture();

			clone.image = Image != null ? (ImageDescriptor)Image.Clone() : null;
			clone.HookImage();
			clone.boundingRect = boundingRect;
			clone.opacity = opacity;

			return clone;
		}

		/// <summary>
		/// 	<para>Tests to see whether the specified coordinates are contained inside this <see cref="Picture"/>.</para>
		/// </summary>
		/// <param name="point">A <see cref="Point2D"/> that indicates the location to test.</param>
		/// <returns><see langword="true"/> if <paramref name="point"/> is contained inside this <see cref="Picture"/>; otherwise, <see langword="false"/>.</returns>
		/// <remarks>For empty <see cref="Picture"/> instances, <c>Contains</c> always returns <see langword="false"/>.</remarks>
		public Boolean Contains(Point2D point)
		{
			if (IsEmpty)
			{
				return false;
			}
			else
			{
				// Hit testing uses only the bounding rectangle, so transparent areas of the bitmap
				// still count as inside.
				return GenericGeometry2D.Contains(this.boundingRect, point);
			}
		}

		/// <summary>
		/// 	<para>Tests to see whether the specified coordinates are contained inside this <see cref="Picture"/>.</para>
		/// </summary>
		/// <param name="point">A <see cref="Point2D"/> that indicates the location to test.</param>
		/// <param name="outlineWeight">Not used for this picture.</param>
		/// <returns><see langword="true"/> if <paramref name="point"/> is contained inside this <see cref="Picture"/>; otherwise, <see langword="false"/>.</returns>
		/// <remarks>For empty <see cref="Picture"/> instances, <c>Contains</c> always returns <see langword="false"/>.</remarks>
		public Boolean Contains(Point2D point, IMeasurementUnit outlineWeight)
		{
			// outlineWeight is ignored; a picture has no outline of its own.
			if (IsEmpty)
			{
				return false;
			}
			else
			{
				return GenericGeometry2D.Contains(this.boundingRect, point);
			}
		}

		/// <summary>
		/// 	<para>Tests to see whether the boundary of this <see cref="Picture"/> contains the specified coordinates.</para>
		/// </summary>
		/// <param name="point">A <see cref="Point2D"/> that indicates the location to test.</param>
		/// <returns><see langword="true"/> if the boundary of this <see cref="Picture"/> contains <paramref name="point"/>; otherwise, <see langword="false"/>.</returns>
		/// <remarks>For empty <see cref="Picture"/> instances, <c>ContainsOnOutline</c> always returns <see langword="false"/>.</remarks>
		public Boolean ContainsOnOutline(Point2D point)
		{
			if (IsEmpty)
			{
				return false;
			}
			else
			{
				return GenericGeometry2D.ContainsOnOutline(this.boundingRect, point);
			}
		}

		/// <summary>
		/// 	<para>Tests to see whether the boundary of this <see cref="Picture"/> contains the specified coordinates.</para>
		/// </summary>
		/// <param name="point">A <see cref="Point2D"/> that indicates the location to test.</param>
		/// <param name="outlineWeight">Not used for this picture.</param>
		/// <returns><see langword="true"/> if the boundary of this <see cref="Picture"/> contains <paramref name="point"/>; otherwise, <see langword="false"/>.</returns>
		/// <remarks>For empty <see cref="Picture"/> instances, <c>ContainsOnOutline</c> always returns <see langword="false"/>.</remarks>
		public Boolean ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
		{
			if (IsEmpty)
			{
				return false;
			}
			else
			{
				return GenericGeometry2D.ContainsOnOutline(this.boundingRect, point);
			}
		}

		/// <summary>
		/// 	<para>Copies the contents from the specified source.</para>
		/// </summary>
		/// <param name="source">The source <see cref="Picture"/> to copy from.</param>
		/// <exception cref="ArgumentNullException">Thrown, when <paramref name="source"/> is <see langword="null"/>.</exception>
		/// <remarks>This method does not copy the reference itself but copies the content.</remarks>
		public void CopyFrom(Picture source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			else
			{
				// Copying onto itself is skipped; otherwise the image would be swapped for a clone
				// of itself, re-hooked, and change events raised for nothing.
				if (source != this)
				{
					// Assigning through the properties raises change events for each value that
					// actually differs.
					BoundingRectangle = source.BoundingRectangle;
					Image = source.Image != null ? source.Image.Clone() as ImageDescriptor : null;
					Opacity = source.Opacity;
				}
			}
		}

		/// <summary>
		/// 	<para>Copies the contents from the specified source.</para>
		/// </summary>
		/// <param name="primitive">The source <see cref="IGeometryPrimitive"/> to copy from.</param>
		/// <exception cref="ArgumentNullException">Thrown, when <paramref name="primitive"/> is <see langword="null"/>.</exception>
		/// <remarks>This method does not copy the reference itself but copies the content.</remarks>
		void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
		{
			// A primitive that is not a Picture becomes null here, so the call throws
			// ArgumentNullException for "source".
			CopyFrom(primitive as Picture);
		}

		/// <summary>
		/// 	<para>Deserializes the object using the given archive.</para>
		/// </summary>
		/// <param name="archive">The archive used for deserialization.</param>
		[Description("Deserializes the object using the given archive.")]
		public virtual void Deserialize(StructuredDeserializationArchive archive)
		{
			Int32 version = archive.ReadVersion(1, 0, 0, 2);

			if (version < DottedVersion.BuildVersion(1, 0, 0, 1))
			{
				image = new ImageDescriptor(archive.ReadImage());
			}
			else
			{
				image = archive.ReadObject() as ImageDescriptor;
			}

			// Fields are assigned directly, so loading raises no change events.
			boundingRect = DomSerializationHelper.ReadRectangle2D(archive);

			if (version >= DottedVersion.BuildVersion(1, 0, 0, 2))
			{
				opacity = archive.ReadSingle();
			}
			else
			{
				opacity = 1.0f;
			}

			// Hooking comes last because the image field was replaced above; before this, the new
			// descriptor's events are not forwarded.
			HookImage();
		}

		/// <summary>
		/// 	<para>Releases all resources used by this <see cref="Picture"/> instance.</para>
		/// </summary>
		public virtual void Dispose()
		{
			// Repeated calls are harmless: the image is unhooked and disposed only on the first
			// call.
			if (disposed == false)
			{
				// Unhooking before disposing means the descriptor no longer forwards events to
				// this picture.
				UnhookImage();

				if (image != null)
				{
					image.Dispose();
					image = null;
				}
			}

			disposed = true;
		}

		/// <summary>
		/// 	<para>Returns a hash code for this instance.</para>
		/// </summary>
		/// <returns>A non-zero value for <see cref="Int32"/> values.</returns>
		public override Int32 GetHashCode()
		{
			// Hash and equality use the same two inputs, the bounding rectangle and the image, so
			// equal pictures get equal hashes. Opacity is left out of both; a change to Equals
			// needs the same change here.
			return boundingRect.GetHashCode() ^ (Image != null ? Image.GetHashCode() : 0);
		}

		/// <summary>
		/// 	<para>Tests whether two <see cref="Picture"/> structures are equal.</para>
		/// </summary>
		/// <param name="obj">The <see cref="Picture"/> to compare against.</param>
		/// <returns><see langword="true"/>, if the structures are equal or both are <see langword="null"/>; otherwise, <see langword="false"/>.</returns>
		public override Boolean Equals(Object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (!(obj is Picture))
			{
				return false;
			}

			// Opacity is not compared, so two pictures that differ only in opacity are equal.
			if (!(boundingRect.Equals(((Picture)obj).boundingRect)))
			{
				return false;
			}

			if (Image != null)
			{
				return Image.Equals(((Picture)obj).Image);
			}
			else
			{
				return ((Picture)obj).Image == null;
			}
		}

		/// <summary>
		/// 	<para>Retrieves the <see cref="MeasurementUnitType"/> for this <see cref="Picture"/>.</para>
		/// </summary>
		/// <returns>The <see cref="MeasurementUnitType"/> the points of this <see cref="Picture"/> belong to.</returns>
		/// <remarks>If the unit type is mixed, an arbitrary type is returned.</remarks>
		public MeasurementUnitType GetUnitType()
		{
			bool mixed;

			// The mixed flag is discarded; callers that need it use the other overload.
			return GetUnitType(out mixed);
		}

		/// <summary>
		/// 	<para>Retrieves the <see cref="MeasurementUnitType"/> for this <see cref="Picture"/>.</para>
		/// </summary>
		/// <param name="mixed">Indicates whether points with different <see cref="MeasurementUnitType"/> found in this <see cref="Picture"/>.</param>
		/// <returns>The <see cref="MeasurementUnitType"/> the points of this <see cref="Picture"/> belong to.</returns>
		public MeasurementUnitType GetUnitType(out Boolean mixed)
		{
			return boundingRect.GetUnitType(out mixed);
		}

		/// <summary>
		/// 	<para>Hooks the image object to bubble events.</para>
		/// </summary>
		[Description("Hooks the image object to bubble events.")]
		private void HookImage()
		{
			if (Image != null)
			{
				Image.PropertyChanging += Image_PropertyChanging;
				Image.PropertyChanged += Image_PropertyChanged;
			}
		}

		/// <summary>
		/// 	<para>Handles the PropertyChanged event for the image.</para>
		/// </summary>
		[Description("Handles the PropertyChanged event for the image.")]
		private void Image_PropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			// Changes inside the descriptor bubble up as a change of the Image property.
			RaisePropertyChangedEvent("Image");
		}

		/// <summary>
		/// 	<para>Handles the PropertyChanging event for the image.</para>
		/// </summary>
		[Description("Handles the PropertyChanging event for the image.")]
		private void Image_PropertyChanging(Object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("Image");
		}

		/// <summary>
		/// 	<para>Inflates the Picture the width and height by the specified amounts.</para>
		/// </summary>
		/// <param name="size">The <see cref="Size2D"/> used to inflate the Picture.</param>
		public void Inflate(Size2D size)
		{
			// Goes through the property so change events are raised.
			BoundingRectangle = Rectangle2D.Inflate(boundingRect, size);
		}

		/// <summary>
		/// 	<para>Inflates the Picture the width and height by the specified amounts.</para>
		/// </summary>
		/// <param name="picture">The Picture to inflate.</param>
		/// <param name="size"> The <see cref="Size2D"/> used to inflate the Picture.</param>
		/// <returns>The inflated Picture.</returns>
		public static Picture Inflate(Picture picture, Size2D size)
		{
			// The source picture must have an image, because the descriptor constructor rejects
			// null. The new picture gets its own copy of that image.
			return new Picture(picture.Image, Rectangle2D.Inflate(picture.boundingRect, size), picture.Opacity);
		}

		/// <summary>
		/// 	<para>Inverts the <see cref="Picture"/> by the specified transformations.</para>
		/// </summary>
		/// <param name="transforms">Specifies the transformation list to be used to invert this <see cref="Picture"/>.</param>
		/// <returns>The result of the operation - this may be an <see cref="Polyspline"/>.</returns>
		/// <exception cref="ArgumentNullException">Thrown, when <paramref name="transforms"/> is <see langword="null"/>.</exception>
		/// <remarks>If the inverted bounding rectangle is still a <see cref="Rectangle2D"/>,
		/// the result value will be a newly regenerated <see cref="Picture"/>.</remarks>
		public IGeometryPrimitive Invert(TransformOperationQueue transforms)
		{
			if (transforms == null)
			{
				throw new ArgumentNullException("transforms");
			}

			// Here the result type of the inverted rectangle decides the outcome, not a check of
			// the matrix. Only a Rectangle2D result keeps the picture; anything else returns the
			// bare outline.
			IGeometryPrimitive boundingRectangle = BoundingRectangle.Invert(transforms);

			if (boundingRectangle is Rectangle2D)
			{
				return new Picture(Image, (Rectangle2D)boundingRectangle, Opacity);
			}
			else
			{
				return boundingRectangle;
			}
		}

		/// <summary>
		/// 	<para>Offsets the <see cref="Picture"/> by a given <see cref="Point2D"/>.</para>
		/// </summary>
		/// <param name="point">Specifies the <see cref="Point2D"/> for offset.</param>
		public void Offset(Point2D point)
		{
			// The change is made on a local copy and then written back through BoundingRectangle,
			// so the setter's comparison and change events apply.
			Rectangle2D boundingRectangle = boundingRect;

			boundingRectangle.Offset(point);
			BoundingRectangle = boundingRectangle;
		}

		/// <summary>
		/// 	Raises the <see cref="PropertyChanged"></see> event.
		/// </summary>
		/// <param name="e">The parameters passed with the <see cref="PropertyChangedEventArgs"></see> object.</param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// While Deserializing is true, both change events are suppressed, so bulk updates do
			// not reach recording or editing listeners.
			if (Deserializing == false)
			{
				if (PropertyChanged != null)
				{
					PropertyChanged(this, e);
				}
			}
		}

		/// <summary>
		/// 	Raises the <see cref="PropertyChanging"></see> event.
		/// </summary>
		/// <param name="e">The parameters passed with the <see cref="PropertyChangedEventArgs"></see> object.</param>
		protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
		{
			if (Deserializing == false)
			{
				if (PropertyChanging != null)
				{
					PropertyChanging(this, e);
				}
			}
		}

		/// <summary>
		/// 	<para>Tests whether two <see cref="Picture"/> structures are equal.</para>
		/// </summary>
		/// <param name="picture1">The first <see cref="Picture"/> to be compared.</param>
		/// <param name="picture2">The second <see cref="Picture"/> to be compared.</param>
		/// <returns><see langword="true"/>, if both structures have the same attributes; otherwise, <see langword="false"/>.</returns>
		public static Boolean operator ==(Picture picture1, Picture picture2)
		{
			// The casts to object compare references and avoid calling this operator again
			// recursively.
			if (((object)picture1 == null) && ((object)picture2 == null))
			{
				return true;
			}
			else if (((object)picture1 != null) && ((object)picture2 != null))
			{
				return picture1.Equals(picture2);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 	<para>Tests whether two <see cref="Picture"/> structures are different.</para>
		/// </summary>
		/// <param name="picture1">The first <see cref="Picture"/> to be compared.</param>
		/// <param name="picture2">The second <see cref="Picture"/> to be compared.</param>
		/// <returns><see langword="true"/>, if both structures have one or more different attributes; otherwise, <see langword="false"/>.</returns>
		public static Boolean operator !=(Picture picture1, Picture picture2)
		{
			if (((object)picture1 == null) && ((object)picture2 == null))
			{
				return false;
			}
			else if (((object)picture1 != null) && ((object)picture2 != null))
			{
				return !picture1.Equals(picture2);
			}
			else
			{
				return true;
			}
		}

		protected void RaisePropertyChangedEvent(String propertyName)
		{
			PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);

			OnPropertyChanged(e);
		}

		protected void RaisePropertyChangingEvent(String propertyName)
		{
			PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);

			OnPropertyChanging(e);
		}

		/// <summary>
		/// 	<para>Renders the fill of this <see cref="Picture"/> object.</para>
		/// </summary>
		/// <param name="graphics">The graphics interface used for painting.</param>
		public void RenderFill(IRenderGraphics graphics)
		{
			// The shadow pass fills the whole rectangle rather than drawing the bitmap, so the
			// shadow is rectangular whatever the image's transparency.
			if (graphics.RenderShadow)
			{
				graphics.FillRectangle(boundingRect.ToRectangleF(graphics.UnitType));
			}
			else
			{
				// Opacity is passed through so the bitmap blends with whatever lies underneath.
				if (this.Image != null)
				{
					graphics.DrawImage(this.Image.Image, boundingRect.ToRectangleF(graphics.UnitType), true, Opacity);
				}
			}
		}

		/// <summary>
		/// 	<para>Renders the outline of this <see cref="Picture"/> object.</para>
		/// </summary>
		/// <param name="graphics">The graphics interface used for painting.</param>
		public void RenderOutline(IRenderGraphics graphics)
		{
		}

		/// <summary>
		/// 	<para>Scales the <see cref="Picture"/> by the specified scale.</para>
		/// </summary>
		/// <param name="scaleX">Specifies the Horizontal scaling factor for this <see cref="Picture"/>.</param>
		/// <param name="scaleY">Specifies the Vertical scaling factor for this <see cref="Picture"/>.</param>
		public void Scale(Single scaleX, Single scaleY)
		{
			Scale(scaleX, scaleY, Point2D.Empty);
		}

		/// <summary>
		/// 	<para>Scales the <see cref="Picture"/> by the specified scale and origin.</para>
		/// </summary>
		/// <param name="scaleX">Specifies the Horizontal scaling factor for this <see cref="Picture"/>.</param>
		/// <param name="scaleY">Specifies the Vertical scaling factor for this <see cref="Picture"/>.</param>
		/// <param name="origin">Specifies the origin for this <see cref="Picture"/>.</param>
		public void Scale(Single scaleX, Single scaleY, Point2D origin)
		{
			// Factors of exactly 1 on both axes and an empty picture leave the rectangle untouched
			// and raise no events.
			if ((scaleX != 1.0f) || (scaleY != 1.0f))
			{
				if (IsEmpty == false)
				{
					// Same pattern as Offset: scale a copy, then assign it through the property so
					// events are raised.
					Rectangle2D boundingRectangle = boundingRect;
					
					boundingRectangle.Scale(scaleX, scaleY, origin);
					BoundingRectangle = boundingRectangle;
				}
			}
		}

		/// <summary>
		/// 	<para>Serializes the object using the given archive.</para>
		/// </summary>
		/// <param name="archive">The archive used for serialization.</param>
		[Description("Serializes the object using the given archive.")]
		public virtual void Serialize(StructuredSerializationArchive archive)
		{
			// The version written here and the read order in Deserialize must stay in step. A new
			// field needs a higher version here and a matching version branch in Deserialize so
			// older data still loads.
			archive.WriteVersion(1, 0, 0, 2);
			archive.WriteObject(image);
			DomSerializationHelper.WriteRectangle2D(archive, boundingRect);
			archive.Write(opacity);
		}

		/// <summary>
		/// 	<para>Sets the <see cref="MeasurementUnitType"/> to this <see cref="Picture"/>.</para>
		/// </summary>
		/// <param name="unitType">The requested <see cref="MeasurementUnitType"/>.</param>
		/// <remarks>This method does not convert, but just sets the <see cref="MeasurementUnitType"/>.</remarks>
		public void SetUnitType(MeasurementUnitType unitType)
		{
			// The field is changed directly, so no change events are raised.
			boundingRect.SetUnitType(unitType);
		}

		/// <summary>
		/// 	<para>Converts this <see cref="Picture"/> object to an <see cref="Element"/> object.</para>
		/// </summary>
		/// <returns>Returns the result as <see cref="Element"/>.</returns>
		public Element ToElement()
		{
			return new ElementPicture(this);
		}

		/// <summary>
		/// 	<para>Converts a <see cref="Picture"/> object to its <see cref="Polyspline"/> presentation.</para>
		/// </summary>
		/// <returns>A <see cref="Polyspline"/> which is the generated borders of this <see cref="Picture"/>.</returns>
		public Polyspline ToPolyspline()
		{
			return boundingRect.ToPolyspline();
		}

		/// <summary>
		/// 	<para>Converts a <see cref="Picture"/> object to its <see cref="Rectangle2D"/> presentation.</para>
		/// </summary>
		/// <returns>A <see cref="Rectangle2D"/> which is the generated borders of this <see cref="Picture"/>.</returns>
		public Rectangle2D ToRectangle()
		{
			return boundingRect;
		}

		/// <summary>
		/// 	<para>Transforms this <see cref="Picture"/> object using the given matrix.</para>
		/// </summary>
		/// <param name="transforms">Specifies the transformation list to be used to transform this <see cref="Picture"/>.</param>
		/// <returns>The result of the operation - this may be an <see cref="Polyspline"/>.</returns>
		/// <exception cref="ArgumentNullException">Thrown, when <paramref name="transforms"/> is <see langword="null"/>.</exception>
		/// <remarks>If the matrix has no rotation or flip factor,
		/// the result value will be a newly regenerated <see cref="Picture"/>.</remarks>
		public IGeometryPrimitive Transform(TransformOperationQueue transforms)
		{
			if (transforms == null)
			{
				throw new ArgumentNullException("transforms");
			}

			Matrix matrix = transforms.CurrentCompositeMatrix;
			// A matrix with rotation or flip cannot map the rectangle onto an axis-aligned
			// rectangle, so only the transformed outline is returned and the image is dropped.
			Boolean hasRotationOrFlip = GenericGeometry2D.MatrixHasRotation(matrix) || GenericGeometry2D.MatrixHasFlip(matrix);

			IGeometryPrimitive boundingRectangle = BoundingRectangle.Transform(transforms);

			if (hasRotationOrFlip)
			{
				return boundingRectangle;
			}
			else
			{
				// Without rotation or flip the transformed rectangle is taken to still be a
				// Rectangle2D. The current image is passed to the descriptor constructor, which
				// throws when the picture has no image.
				return new Picture(Image, (Rectangle2D)boundingRectangle, Opacity);
			}
		}

		/// <summary>
		/// 	<para>Unhooks the image object to bubble events.</para>
		/// </summary>
		[Description("Unhooks the image object to bubble events.")]
		private void UnhookImage()
		{
			if (Image != null)
			{
				Image.PropertyChanging -= Image_PropertyChanging;
				Image.PropertyChanged -= Image_PropertyChanged;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// 	<para>The bounding rectangle of the picture.</para>
		/// </summary>
		[RecordingCollapsible(true)]
		[Recordable(true)]
		[Browsable(false)]
		public Rectangle2D BoundingRectangle
		{
			get
			{
				return boundingRect;
			}
			set
			{
				// Events are raised only when the rectangle actually differs.
				if (boundingRect != value)
				{
					RaisePropertyChangingEvent("BoundingRectangle");
					boundingRect = value;
					RaisePropertyChangedEvent("BoundingRectangle");
				}
			}
		}

		IMeasurementUnit IGeometry2DPrimitive.Height
		{
			get
			{
				return Height;
			}
			set
			{
				// Converts the interface value into the concrete MeasurementUnit that the Height
				// setter takes.
				Height = new MeasurementUnit(value.Value, value.UnitType);
			}
		}

		IMeasurementUnit IGeometry2DPrimitive.Width
		{
			get
			{
				return Width;
			}
			set
			{
				// Converts the interface value into the concrete MeasurementUnit that the Width
				// setter takes.
				Width = new MeasurementUnit(value.Value, value.UnitType);
			}
		}

		/// <summary>
		///	<para>Gets the bounding rectangle of this <see cref="Picture"/>.</para>
		/// </summary>
		[Hookable(false)]
		[Browsable(false)]
		Rectangle2D IGeometryPrimitive.Bounds
		{
			get
			{
				return BoundingRectangle;
			}
		}

		/// <summary>
		/// 	<para>The preview image from this provider.</para>
		/// </summary>
		[Description("The preview image from this provider.")]
		[Recordable(false)]
		[Browsable(false)]
		[Hookable(false)]
		System.Drawing.Image IPreviewImageProvider.PreviewImage
		{
			get
			{
				return image.Image;
			}
		}

		/// <summary>
		/// 	<para>The deserializing flag for the object.</para>
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public Boolean Deserializing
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
		/// 	<para>Gets a value indicating whether this <see cref="Picture"/> was already disposed.</para>
		/// </summary>
		[Browsable(false)]
		public Boolean Disposed
		{
			get
			{
				return disposed;
			}
		}

		/// <summary>
		/// 	<para>Returns an <see cref="Picture"/> instance on which <see cref="IsEmpty"/> returns <see langword="true"/>.</para>
		/// </summary>
		public static Picture Empty
		{
			get
			{
				// Each call returns a new instance, so changing one empty picture never affects
				// another.
				return new Picture();
			}
		}

		/// <summary>
		/// 	<para>The bounding rectangle's height.</para>
		/// </summary>
		[Description("Bounding rectangle's height.")]
		[Recordable(false)]
		[Hookable(false)]
		public MeasurementUnit Height
		{
			get
			{
				return boundingRect.Height;
			}
			set
			{
				if (Height != value)
				{
					// Width, Height, X and Y are not recordable themselves and report their edits
					// under the name BoundingRectangle, the recordable property, so any geometry
					// edit reaches listeners under one property name.
					RaisePropertyChangingEvent("BoundingRectangle");
					boundingRect.Height = value;
					RaisePropertyChangedEvent("BoundingRectangle");
				}
			}
		}

		/// <summary>
		/// 	<para>The image source.</para>
		/// </summary>
		[Description("Image source.")]
		[Recordable(true)]
		[Hookable(true)]
		public ImageDescriptor Image
		{
			get
			{
				return image;
			}
			set
			{
				// The comparison is by reference, so assigning a different descriptor raises the
				// events and re-hooks even when it equals the current one. The old descriptor is
				// unhooked first so it no longer forwards its changes here, and the new one is
				// hooked only after PropertyChanged, so its events are forwarded from then on.
				if ((object)image != (object)value)
				{
					UnhookImage();
					// PropertyChanging is raised while the old descriptor is still in place, so
					// listeners such as undo recording can capture the previous value before it is
					// replaced.
					RaisePropertyChangingEvent("Image");
					image = value;
					RaisePropertyChangedEvent("Image");
					HookImage();
				}
			}
		}

		/// <summary>
		/// 	<para>Gets a value indicating whether this <see cref="Picture"/> object is  an <see langword="empty"/> <see cref="Picture"/>
		/// or has a valid settings.</para>
		/// </summary>
		[Browsable(false)]
		public Boolean IsEmpty
		{
			get
			{
				// A picture counts as empty only when it has no image and its rectangle is empty.
				// A picture with an image but an empty rectangle is not empty and still takes part
				// in hit testing and scaling.
				return (image == null) && (boundingRect.IsEmpty);
			}
		}

		/// <summary>
		/// 	<para>Opacity of the picture from <c>0.0</c> (transparent) to <c>1.0</c> (opaque).</para>
		/// </summary>
		/// <remarks>
		/// <para>This setting controls how much this <see cref="Picture" />
		/// is displayed on the background or the pictures underneath.</para>
		/// <para><c>1.0</c> means that this picture is fully opaque and completely draws over all pictures underneath.
		/// <c>0.0</c> means that the picture is completely transparent, so all elements underneath shine through
		/// or - expressed differently - this picture has no visibility and has not effect on the composed image.</para>
		/// </remarks>
		[Description("Opacity of the picture from 0.0 (transparent) to 1.0 (opaque).")]
		[DefaultValue(1.0f)]
		[Editor(typeof(OpacityEditor), typeof(UITypeEditor))]
		public Single Opacity
		{
			get
			{
				return opacity;
			}
			set
			{
				// Setting the current value returns early, before the range check and without
				// events. Other values must lie in 0.0 to 1.0 inclusive; for example 0.0 and 1.0
				// are accepted and 1.5 throws.
				if (value != Opacity)
				{
					if ((value < 0.0f) || (value > 1.0f))
					{
						throw new Exception("Value for opacity must be between 0.0 and 1.0");
					}

					RaisePropertyChangingEvent("Opacity");
					opacity = value;
					RaisePropertyChangedEvent("Opacity");
				}
			}
		}

		/// <summary>
		/// 	<para>Bounding rectangle's width.</para>
		/// </summary>
		[Recordable(false)]
		[Hookable(false)]
		[Description("Bounding rectangle's width.")]
		public MeasurementUnit Width
		{
			get
			{
				return boundingRect.Width;
			}
			set
			{
				if (Width != value)
				{
					RaisePropertyChangingEvent("BoundingRectangle");
					boundingRect.Width = value;
					RaisePropertyChangedEvent("BoundingRectangle");
				}
			}
		}

		/// <summary>
		/// 	<para>X-coordinate of the top/left corner of the picture's bounding rectangle.</para>
		/// </summary>
		[Recordable(false)]
		[Hookable(false)]
		[Description("X-coordinate of the top/left corner of the picture's bounding rectangle.")]
		public MeasurementUnit X
		{
			get
			{
				return boundingRect.X;
			}
			set
			{
				if (X != value)
				{
					RaisePropertyChangingEvent("BoundingRectangle");
					boundingRect.X = value;
					RaisePropertyChangedEvent("BoundingRectangle");
				}
			}
		}

		/// <summary>
		/// 	<para>Y-coordinate of the top/left corner of the picture's bounding rectangle.</para>
		/// </summary>
		[Recordable(false)]
		[Description("Y-coordinate of the top/left corner of the picture's bounding rectangle.")]
		[Hookable(false)]
		public MeasurementUnit Y
		{
			get
			{
				return boundingRect.Y;
			}
			set
			{
				if (Y != value)
				{
					RaisePropertyChangingEvent("BoundingRectangle");
					boundingRect.Y = value;
					RaisePropertyChangedEvent("BoundingRectangle");
				}
			}
		}

		#endregion
	}
}
