using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace IxdaLio.DrariRix.Design
{
  /// <summary>
  /// TypeConverter for the <see cref="LineCap" /> class.
  /// </summary>
  public class LineCapConverter : TypeConverter
  {
    /// <summary>
    /// Determines whether this converter can convert an object of the given type to the type of this converter, using the specified context.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
    /// <param name="sourceType">A <see cref="Type" /> that represents the type you want to convert from.</param>
    /// <returns><b>true</b> if this converter can perform the conversion.</returns>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    /// <summary>
    /// Determines whether this converter can convert the object to the specified type, using the specified context.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
    /// <param name="destinationType">A <see cref="Type" /> that represents the type you want to convert to.</param>
    /// <returns><b>true</b> if this converter can perform the conversion.</returns>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
    }

    /// <summary>
    /// Converts the specified object to the converter's native type.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
    /// <param name="culture">A <see cref="CultureInfo" />. If <b>null</b> is passed, the current culture is assumed.</param>
    /// <param name="value">The <see cref="Object" /> to convert.</param>
    /// <returns>An <see cref="Object" /> that represents the converted value.</returns>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
      {
        if (culture == null)
          culture = CultureInfo.CurrentCulture;
        string str = ((string)value).Trim();
        // Empty or all-whitespace input yields the flat cap rather than an error.
        if (str.Length == 0)
          return LineCap.Flat;

        // convert string to cap properties (size and style)
        // to use default values, not specified in input string, flat filled cap, medium size is used
        LineCapSize capSize = LineCapSize.Medium;
        LineCapStyle capStyle = LineCapStyle.Flat;
        bool isCapFilled = true;

        // Split is on single spaces only, so two spaces in a row produce an empty token and that
        // token fails to parse.
        string[] propertyStrs = str.Split(' ');
        if (propertyStrs.Length == 1)
        {
          // only one value was specified in input string
          // value can be either cap style or size
          // first, try to parse size
          try
          {
            string sizeStr = propertyStrs[0].Trim();
            // Enum.Parse also accepts numeric text, so IsDefined is checked as well to reject
            // numbers outside the declared members.
            capSize = (LineCapSize)Enum.Parse(typeof(LineCapSize), sizeStr, true);
            if (!Enum.IsDefined(typeof(LineCapSize), capSize))
              throw new ArgumentException("Invalid string format: Specified string does not include valid line cape size");
            capStyle = LineCapStyle.Flat;
          }
          catch (ArgumentException invalidSize)
          {
            // Size is reset here because a numeric token may already have been assigned to it
            // before the IsDefined check failed.
            capSize = LineCapSize.Medium;
            // if size cannot be parsed, try to parse style
            string styleStr = propertyStrs[0].Trim();
            capStyle = (LineCapStyle)Enum.Parse(typeof(LineCapStyle), styleStr, true);
            if (!Enum.IsDefined(typeof(LineCapStyle), capStyle))
              throw new ArgumentException("Invalid string format: Specified string does not include valid line cape style", invalidSize);
          }
        }
        else if (propertyStrs.Length == 2 || propertyStrs.Length == 3)
        {
          // two values were specified in input string
          // first value may represent size or style
          // first, try to parse size for the first value
          try
          {
            // Either order is accepted: "Large Circle" and "Circle Large" both parse, size-first
            // being tried first.
            string sizeStr = propertyStrs[0].Trim();
            capSize = (LineCapSize)Enum.Parse(typeof(LineCapSize), sizeStr, true);
            if (!Enum.IsDefined(typeof(LineCapSize), capSize))
              throw new ArgumentException("Invalid string format: Specified string does not include valid line cape size");
            // and parse style for the second value
            string styleStr = propertyStrs[1].Trim();
            capStyle = (LineCapStyle)Enum.Parse(typeof(LineCapStyle), styleStr, true);
            if (!Enum.IsDefined(typeof(LineCapStyle), capStyle))
              throw new ArgumentException("Invalid string format: Specified string does not include valid line cape style");
          }
          catch (ArgumentException invalidSize)
          {
            // second, try to parse style for the first value
            string styleStr = propertyStrs[0].Trim();
            // If size-first fails at either token, the whole pair is re-parsed style-first, so an
            // error from the second token also falls through to here.
            capStyle = (LineCapStyle)Enum.Parse(typeof(LineCapStyle), styleStr, true);
            if (!Enum.IsDefined(typeof(LineCapStyle), capStyle))
              throw new ArgumentException("Invalid string format: Specified string does not include valid line cape style", invalidSize);
            // and parse size for the second value
            string sizeStr = propertyStrs[1].Trim();
            capSize = (LineCapSize)Enum.Parse(typeof(LineCapSize), sizeStr, true);
            if (!Enum.IsDefined(typeof(LineCapSize), capSize))
              throw new ArgumentException("Invalid string format: Specified string does not include valid line cape size", invalidSize);
          }
          
          // third optional value may represent cap filling
          if (propertyStrs.Length == 3)
          {
            string fillStr = propertyStrs[2].Trim();
            // Any third token other than a case-insensitive "Filled" means hollow, so "Hollow" or
            // a misspelling both give false.
            isCapFilled = (string.Compare(fillStr, "Filled", true) == 0);
          }
        }
        else
        {
          // The example cap is built only to produce its ToString text for the error message.
          LineCap exampleCap = new LineCap(LineCapStyle.Circle, LineCapSize.Large, true);
          throw new ArgumentException("Invalid string format: Expected up to three values separated with space symbol. " +
            "First value represents cap style, second value represents" +
            "relative size and third value determines whether the cap is filled with color. Here is an example of valid string: " + 
            exampleCap.ToString());
        }

        // create cap object
        LineCap cap = new LineCap(capStyle, capSize, isCapFilled);
        return cap;
      }
      return base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// Converts the given value object to the specified type, using the specified context and culture information.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
    /// <param name="culture">A <see cref="CultureInfo" />. If <b>null</b> is passed, the current culture is assumed.</param>
    /// <param name="value">The <see cref="Object" /> to convert.</param>
    /// <param name="destinationType">The <see cref="Type" /> to convert the <b>value</b> parameter to.</param>
    /// <returns>An <see cref="Object" /> that represents the converted value.</returns>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (value != null && value.GetType().Equals(typeof(LineCap)))
      {
        LineCap cap = (LineCap)value;
        if (destinationType == typeof(string))
        {
          // The output is size, style, fill; this is the size-first order, so the text parses back
          // to an equal cap.
          return string.Format("{0} {1} {2}", cap.Size.ToString(), cap.Style.ToString(), (cap.Filled) ? "Filled" : "Hollow");
        }
        else if (destinationType == typeof(InstanceDescriptor))
        {
          // The constructor signature must match a LineCap constructor taking style, size and
          // bool, or GetConstructor returns null for generated code.
          return new InstanceDescriptor(typeof(LineCap).GetConstructor(
            new Type[] { typeof(LineCapStyle), typeof(LineCapSize), typeof(bool) }),
            new object[] { cap.Style, cap.Size, cap.Filled });
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
