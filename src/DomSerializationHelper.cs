namespace IxdaLio.DrariRix
{
  using System;
  using IxdaLio.Serialization;
  using IxdaLio.DrariRix.Geometry2D;
  using IxdaLio.DrariRix.Measurement;
  using System.Collections;
  
  /// <summary>
  /// Helper class for serializing/deserializing Dom base classes.
  /// </summary>
  [System.ComponentModel.Description("Dom Serialization Helper class.")]
    public class DomSerializationHelper
    {

    /// <summary>
    /// Private constructor so the class cannot be instantiated; all members are static helpers
    /// called with an archive.
    /// </summary>
    [System.ComponentModel.Description("Constructor.")]
    private DomSerializationHelper()
    {
    }

    #region Serialization methods

    /// <summary>
    /// Reads a Angle to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a Angle to the given archive.")]
        public static Angle ReadAngle(StructuredDeserializationArchive archive)
    {
      // The value double is read before the unit int, matching the order written by WriteAngle.
      return (new Angle(archive.ReadDouble(), (AngleUnitType)archive.ReadInt32()));
    }

    /// <summary>
    /// Reads a LineCap to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a LineCap to the given archive.")]
        public static LineCap ReadLineCap(StructuredDeserializationArchive archive)
    {   
      // Reads style, size and filled flag in the order WriteLineCap writes them; changing one
      // side's order corrupts every value read after it.
      return (new LineCap((LineCapStyle)archive.ReadInt32(), (LineCapSize)archive.ReadInt32(), archive.ReadBoolean()));
    }

    /// <summary>
    /// Used for archives written before the filled flag existed: only style and size are on the
    /// stream, and the cap is treated as filled.
    /// </summary>
    [System.ComponentModel.Description("Reads a LineCap to the given archive.")]
    internal static LineCap ReadLineCap_Old(StructuredDeserializationArchive archive)
    {
      // Reads two ints only; calling the current ReadLineCap on such data would take the next
      // field's byte as the filled flag.
      return (new LineCap((LineCapStyle)archive.ReadInt32(), (LineCapSize)archive.ReadInt32(), true));
    }


      /// <summary>
      /// Reads a LineWeight to the given archive.
      /// </summary>
      [System.ComponentModel.Description("Reads a LineWeight to the given archive.")]
        public static LineWeight ReadLineWeight(StructuredDeserializationArchive archive)
    {
      // The type int comes first; a measurement follows only when the type is Custom, mirroring
      // WriteLineWeight.
      LineWeightType lineType = (LineWeightType)archive.ReadInt32();
      if (lineType == LineWeightType.Custom)
        return (new LineWeight(ReadMeasurementUnit(archive)));
      else
        return (new LineWeight(lineType));
    }

    /// <summary>
    /// Reads a Margins2D to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a Margins2D to the given archive.")]
        public static Margins2D ReadMargins2D(StructuredDeserializationArchive archive)
    {
      // Arguments are evaluated left to right, so the four reads follow the written order Left,
      // Top, Right, Bottom.
      return (new Margins2D(ReadMeasurementUnit(archive),
                            ReadMeasurementUnit(archive),
                            ReadMeasurementUnit(archive),
                            ReadMeasurementUnit(archive)));
    }

    /// <summary>
    /// Reads a Margins2DExtended to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a Margins2DExtended to the given archive.")]
        public static Margins2DExtended ReadMargins2DExtended(StructuredDeserializationArchive archive)
    {
      // Same left-to-right order as WriteMargins2DExtended: Left, Top, Right, Bottom, each with
      // its own absolute/relative flag.
      return (new Margins2DExtended(ReadMeasurementUnitExtended(archive),
                                    ReadMeasurementUnitExtended(archive),
                                    ReadMeasurementUnitExtended(archive),
                                    ReadMeasurementUnitExtended(archive)));
    }

    /// <summary>
    /// Reads a MaxLimit to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a MaxLimit to the given archive.")]
        public static MaxLimit ReadMaxLimit(StructuredDeserializationArchive archive)
    {
      // A leading flag marks the unlimited case; only when it is false is an int value stored
      // after it.
      bool isInfinite = archive.ReadBoolean();

      if (isInfinite)
        return (MaxLimit.NoLimit);
      else
        return (new MaxLimit(archive.ReadInt32()));
    }

    /// <summary>
    /// Reads a MeasurementUnit to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a MeasurementUnit to the given archive.")]
        public static MeasurementUnit ReadMeasurementUnit(StructuredDeserializationArchive archive)
    {
      // Layout is a double value followed by the unit type as an int; Angle uses the same
      // two-field shape.
      return (new MeasurementUnit(archive.ReadDouble(), (MeasurementUnitType)archive.ReadInt32()));
    }

    /// <summary>
    /// Reads a MeasurementUnitExtended to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a MeasurementUnitExtended to the given archive.")]
        public static MeasurementUnitExtended ReadMeasurementUnitExtended(StructuredDeserializationArchive archive)
    {
      // The flag written by WriteMeasurementUnitExtended is true for an absolute measurement and
      // false for a percentage.
      if (archive.ReadBoolean())
        return (new MeasurementUnitExtended(ReadMeasurementUnit(archive)));
      else
        return (new MeasurementUnitExtended(ReadUnitPercentage(archive)));
    }

    /// <summary>
    /// Reads a PageDisplaySize to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a PageDisplaySize to the given archive.")]
        public static PageDisplaySize ReadPageDisplaySize(StructuredDeserializationArchive archive)
    {
      // The size is always stored first; an empty size means a display size type int follows it.
      Size2D size = ReadSize2D(archive);

      // For example, an empty width and height is followed by the type int, while a non-empty size
      // ends the record.
      if (size.IsEmpty)
        return (new PageDisplaySize((PageDisplaySizeType)archive.ReadInt32()));
      else
        return (new PageDisplaySize(size));
    }

    /// <summary>
    /// Reads a Point2D to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a Point2D to the given archive.")]
        public static Point2D ReadPoint2D(StructuredDeserializationArchive archive)
    {
      return (new Point2D(ReadMeasurementUnit(archive), ReadMeasurementUnit(archive)));
    }

    /// <summary>
    /// Reads a Point2DExtended to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a Point2DExtended to the given archive.")]
        public static Point2DExtended ReadPoint2DExtended(StructuredDeserializationArchive archive)
    {
      // X is read before Y because arguments are evaluated left to right, matching
      // WritePoint2DExtended.
      return (new Point2DExtended(ReadMeasurementUnitExtended(archive), ReadMeasurementUnitExtended(archive)));
    }

    /// <summary>
    /// Reads a Rating to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a Rating to the given archive.")]
        public static Rating ReadRating(StructuredDeserializationArchive archive)
    {
      return (new Rating(archive.ReadDouble()));
    }

    /// <summary>
    /// Reads a Rectangle2D to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a Rectangle2D to the given archive.")]
        public static Rectangle2D ReadRectangle2D(StructuredDeserializationArchive archive)
    {
      // The reads follow the written order X, Y, Width, Height.
      return (new Rectangle2D(ReadMeasurementUnit(archive),
                              ReadMeasurementUnit(archive),
                              ReadMeasurementUnit(archive),
                              ReadMeasurementUnit(archive)));
    }

    /// <summary>
    /// Reads a Size2D to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a Size2D to the given archive.")]
        public static Size2D ReadSize2D(StructuredDeserializationArchive archive)
    {
      return (new Size2D(ReadMeasurementUnit(archive), ReadMeasurementUnit(archive)));
    }

    /// <summary>
    /// Reads a UnitInch to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a UnitInch to the given archive.")]
        public static UnitInch ReadUnitInch(StructuredDeserializationArchive archive)
    {
      return (new UnitInch(archive.ReadDouble()));
    }

    /// <summary>
    /// Reads a UnitMillimeter to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a UnitMillimeter to the given archive.")]
        public static UnitMillimeter ReadUnitMillimeter(StructuredDeserializationArchive archive)
    {
      return (new UnitMillimeter(archive.ReadDouble()));
    }

    /// <summary>
    /// Reads a UnitPercentage to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a UnitPercentage to the given archive.")]
        public static UnitPercentage ReadUnitPercentage(StructuredDeserializationArchive archive)
    {
      return (new UnitPercentage(archive.ReadDouble()));
    }

    /// <summary>
    /// Reads a UnitPixel to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a UnitPixel to the given archive.")]
        public static UnitPixel ReadUnitPixel(StructuredDeserializationArchive archive)
    {
      return (new UnitPixel(archive.ReadDouble()));
    }

    /// <summary>
    /// Reads a ZoomLevel to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a ZoomLevel to the given archive.")]
        public static ZoomLevel ReadZoomLevel(StructuredDeserializationArchive archive)
    {
      return (new ZoomLevel(archive.ReadDouble()));
    }

    /// <summary>
    /// Reads a Property Spec dingis to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Reads a Property Spec dingis to the given archive.")]
        public static PropertySpec ReadPropertySpec(StructuredDeserializationArchive archive)
    {
      // Field order must match WritePropertySpec exactly: name, type name, category, description,
      // editor, converter, then the Guid.
      string name = archive.ReadString();
      string typeName = archive.ReadString();

      PropertySpec spec = new PropertySpec(name, typeName);
      spec.Category = archive.ReadString();
      spec.Description = archive.ReadString();
      spec.EditorTypeName = archive.ReadString();
      spec.ConverterTypeName = archive.ReadString();
      spec.Guido = archive.ReadGuid();

      // The attribute count is 0 both when there are no attributes and when Attributes was null on
      // write.
      int atts = archive.ReadInt32();
      ArrayList attributes = new ArrayList();

      for (int i = 0; i < atts; i++)
      {
        // The tag is the text of the attribute's TypeId, so matching uses Contains on the type
        // name rather than an exact comparison.
        string attType = archive.ReadString();
        // Each branch reads exactly the payload that WritePropertySpec wrote for that attribute
        // kind; a tag matching no branch reads no payload.
        if (attType.Contains("EditorAttribute"))
        {
          string editType = archive.ReadString();
          string baseType = archive.ReadString();

          System.ComponentModel.EditorAttribute eAtt = new System.ComponentModel.EditorAttribute(editType, baseType);
          attributes.Add(eAtt);
        }

        // The checks are independent ifs, not else-ifs, so a tag containing more than one of these
        // names would run more than one branch.
        if (attType.Contains("ReadOnlyAttribute"))
        {
          System.ComponentModel.ReadOnlyAttribute rAtt = new System.ComponentModel.ReadOnlyAttribute(archive.ReadBoolean());
          attributes.Add(rAtt);
        }

        if (attType.Contains("InvalidateOnChangedAttribute"))
        {
          InvalidateOnChangedAttribute invAtt = new InvalidateOnChangedAttribute(archive.ReadBoolean());
          attributes.Add(invAtt);
        }

        if (attType.Contains("HookableAttribute"))
        {
          HookableAttribute hookAtt = new HookableAttribute(archive.ReadBoolean());
          attributes.Add(hookAtt);
        }

        if (attType.Contains("RecordableAttribute"))
        {
          RecordableAttribute recordAtt = new RecordableAttribute(archive.ReadBoolean());
          attributes.Add(recordAtt);
        }
      }

      // When the count is zero, Attributes is left as the constructor set it rather than being
      // replaced by an empty array.
      if (atts > 0)
        spec.Attributes = (System.Attribute[])attributes.ToArray(typeof(System.Attribute));

      return (spec);
    }

    /// <summary>
    /// Writes a Angle to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a Angle to the given archive.")]
        public static void WriteAngle(StructuredSerializationArchive archive, Angle unitValue)
    {
      // The value is written before the unit, matching ReadAngle.
      archive.Write(unitValue.Value);
      archive.Write((int)unitValue.UnitType);
    }

    /// <summary>
    /// Writes a LineCap to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a LineCap to the given archive.")]
        public static void WriteLineCap(StructuredSerializationArchive archive, LineCap lineCapValue)
    {
      archive.Write((int)lineCapValue.Style);
      archive.Write((int)lineCapValue.Size);
      // The filled flag is always written; ReadLineCap_Old handles streams that lack it.
      archive.Write(lineCapValue.Filled);
    }
  
    /// <summary>
    /// Writes a LineWeight to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a LineWeight to the given archive.")]
        public static void WriteLineWeight(StructuredSerializationArchive archive, LineWeight lineWeightValue)
    {
      archive.Write((int)lineWeightValue.Type);
      // The weight is written only for Custom, so for other types the stream holds just the type
      // int.
      if (lineWeightValue.Type == LineWeightType.Custom)
        WriteMeasurementUnit(archive, lineWeightValue.Weight);
    }

    /// <summary>
    /// Writes a Margins2D to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a Margins2D to the given archive.")]
        public static void WriteMargins2D(StructuredSerializationArchive archive, Margins2D marginsValue)
    {
      WriteMeasurementUnit(archive, marginsValue.Left);
      WriteMeasurementUnit(archive, marginsValue.Top);
      WriteMeasurementUnit(archive, marginsValue.Right);
      WriteMeasurementUnit(archive, marginsValue.Bottom);
    }

    /// <summary>
    /// Writes a Margins2DExtended to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a Margins2DExtended to the given archive.")]
        public static void WriteMargins2DExtended(StructuredSerializationArchive archive, Margins2DExtended marginsValue)
    {
      WriteMeasurementUnitExtended(archive, marginsValue.Left);
      WriteMeasurementUnitExtended(archive, marginsValue.Top);
      WriteMeasurementUnitExtended(archive, marginsValue.Right);
      WriteMeasurementUnitExtended(archive, marginsValue.Bottom);
    }

    /// <summary>
    /// Writes a MaxLimit to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a MaxLimit to the given archive.")]
        public static void WriteMaxLimit(StructuredSerializationArchive archive, MaxLimit maxLimitValue)
    {
      // The value is omitted when the limit is infinite; ReadMaxLimit returns NoLimit in that
      // case.
      archive.Write(maxLimitValue.IsInfinite);
      if (!maxLimitValue.IsInfinite)
        archive.Write(maxLimitValue.Value);
    }

    /// <summary>
    /// Writes a MeasurementUnit to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a MeasurementUnit to the given archive.")]
        public static void WriteMeasurementUnit(StructuredSerializationArchive archive, MeasurementUnit unitValue)
    {
      archive.Write(unitValue.Value);
      archive.Write((int)unitValue.UnitType);
    }

    /// <summary>
    /// Writes a MeasurementUnitExtended to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a MeasurementUnitExtended to the given archive.")]
        public static void WriteMeasurementUnitExtended(StructuredSerializationArchive archive, MeasurementUnitExtended unitValue)
    {
      // True selects the absolute measurement and false the percentage; the reader branches on the
      // same flag.
      archive.Write(unitValue.IsAbsoluteValue);
      if (unitValue.IsAbsoluteValue)
        WriteMeasurementUnit(archive, unitValue.AbsoluteValue);
      else
        WriteUnitPercentage(archive, unitValue.RelativeValue);
    }

    /// <summary>
    /// Writes a PageDisplaySize to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a PageDisplaySize to the given archive.")]
        public static void WritePageDisplaySize(StructuredSerializationArchive archive, PageDisplaySize pageDisplaySizeValue)
    {
      WriteSize2D(archive, pageDisplaySizeValue.Size);

      // The type is written only when the size is empty, and the reader uses the same test to
      // decide whether to read it.
      if (pageDisplaySizeValue.Size.IsEmpty)
        archive.Write((int)pageDisplaySizeValue.DisplaySizeType);
    }

    /// <summary>
    /// Writes a Point2D to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a Point2D to the given archive.")]
        public static void WritePoint2D(StructuredSerializationArchive archive, Point2D pointValue)
    {
      WriteMeasurementUnit(archive, pointValue.X);
      WriteMeasurementUnit(archive, pointValue.Y);
    }

    /// <summary>
    /// Writes a Point2DExtended to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a Point2DExtended to the given archive.")]
        public static void WritePoint2DExtended(StructuredSerializationArchive archive, Point2DExtended pointValue)
    {
      WriteMeasurementUnitExtended(archive, pointValue.X);
      WriteMeasurementUnitExtended(archive, pointValue.Y);
    }

    /// <summary>
    /// Writes a Rating to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a Rating to the given archive.")]
        public static void WriteRating(StructuredSerializationArchive archive, Rating ratingValue)
    {
      archive.Write(ratingValue.Value);
    }

    /// <summary>
    /// Writes a Rectangle2D to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a Rectangle2D to the given archive.")]
        public static void WriteRectangle2D(StructuredSerializationArchive archive, Rectangle2D rectangleValue)
    {
      WriteMeasurementUnit(archive, rectangleValue.X);
      WriteMeasurementUnit(archive, rectangleValue.Y);
      WriteMeasurementUnit(archive, rectangleValue.Width);
      WriteMeasurementUnit(archive, rectangleValue.Height);
    }

    /// <summary>
    /// Writes a Size2D to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a Size2D to the given archive.")]
        public static void WriteSize2D(StructuredSerializationArchive archive, Size2D sizeValue)
    {
      WriteMeasurementUnit(archive, sizeValue.Width);
      WriteMeasurementUnit(archive, sizeValue.Height);
    }

    /// <summary>
    /// Writes a UnitInch to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a UnitInch to the given archive.")]
        public static void WriteUnitInch(StructuredSerializationArchive archive, UnitInch unitValue)
    {
      archive.Write(unitValue.Value);
    }

    /// <summary>
    /// Writes a UnitMillimeter to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a UnitMillimeter to the given archive.")]
        public static void WriteUnitMillimeter(StructuredSerializationArchive archive, UnitMillimeter unitValue)
    {
      archive.Write(unitValue.Value);
    }

    /// <summary>
    /// Writes a UnitPercentage to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a UnitPercentage to the given archive.")]
        public static void WriteUnitPercentage(StructuredSerializationArchive archive, UnitPercentage unitValue)
    {
      archive.Write(unitValue.Value);
    }

    /// <summary>
    /// Writes a UnitPixel to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a UnitPixel to the given archive.")]
        public static void WriteUnitPixel(StructuredSerializationArchive archive, UnitPixel unitValue)
    {
      archive.Write(unitValue.Value);
    }

    /// <summary>
    /// Writes a ZoomLevel to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a ZoomLevel to the given archive.")]
        public static void WriteZoomLevel(StructuredSerializationArchive archive, ZoomLevel zoomLevelValue)
    {
      archive.Write(zoomLevelValue.Value);
    }

    /// <summary>
    /// Writes a Property Spec dingis to the given archive.
    /// </summary>
    [System.ComponentModel.Description("Writes a Property Spec dingis to the given archive.")]
        public static void WritePropertySpec(StructuredSerializationArchive archive, PropertySpec propSpec)
    {
      archive.Write(propSpec.Name);
      archive.Write(propSpec.TypeName);
      archive.Write(propSpec.Category);
      archive.Write(propSpec.Description);
      archive.Write(propSpec.EditorTypeName);
      archive.Write(propSpec.ConverterTypeName);
      archive.Write(propSpec.Guido);

      // A null array is written as a count of 0, so after a round trip it comes back as the spec's
      // default attributes.
      if (propSpec.Attributes != null)
      {
        archive.Write(propSpec.Attributes.Length);

        foreach (System.Attribute att in propSpec.Attributes)
        {
          // The TypeId text is the tag that ReadPropertySpec matches by substring.
          archive.Write(att.TypeId.ToString());

          // Every payload written here needs a matching read branch in ReadPropertySpec; an
          // attribute of any other kind writes only its tag.
          if (att is System.ComponentModel.EditorAttribute)
          {
            System.ComponentModel.EditorAttribute eAtt = (System.ComponentModel.EditorAttribute)att;
            archive.Write(eAtt.EditorTypeName);
            archive.Write(eAtt.EditorBaseTypeName);
          }

          if (att is System.ComponentModel.ReadOnlyAttribute)
          {
            System.ComponentModel.ReadOnlyAttribute rAtt = (System.ComponentModel.ReadOnlyAttribute)att;
            archive.Write(rAtt.IsReadOnly);
          }

          if (att is InvalidateOnChangedAttribute)
          {
            InvalidateOnChangedAttribute invAtt = (InvalidateOnChangedAttribute)att;
            archive.Write(invAtt.Invalidate);
          }

          if (att is HookableAttribute)
          {
            HookableAttribute hookAtt = (HookableAttribute)att;
            archive.Write(hookAtt.Hookable);
          }

          if (att is RecordableAttribute)
          {
            RecordableAttribute recordAtt = (RecordableAttribute)att;
            archive.Write(recordAtt.Recordable);
          }
        }
      }
      else
        archive.Write(0);
    }
        #endregion

    }
}
