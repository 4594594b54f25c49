/*
 * Static helpers shared by style property types. Two public methods find a composite's child by
 * reflection, mapping a property name to its backing field, and then clear the child's local value
 * or report whether it has one. The internal helpers work on parallel arrays of child properties
 * matched by index: they clear, localize, rebind, copy, compare, merge, dispose and serialize
 * them. WriteLocalValues and ReadLocalValues form a pair, with WriteValue and ReadValue choosing
 * the per-type encoding, so both sides must walk the same arrays in the same order.
 */
using System;
using System.Drawing;
using System.Reflection;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{

	/// <summary>
	/// The private constructor stops instances; every member is static.
	/// </summary>
	public sealed class StylePropertyHelper
	{
		private StylePropertyHelper()
		{
		}

		/// <summary>
		/// A null field value is left alone.
		/// </summary>
		public static void ClearCompositeTypePropertyLocalValue(ICompositeTypeStyleProperty styleProperty, string propertyName)
		{
			// Example: "LineColor" becomes the field name "lineColor". An empty name makes
			// Substring throw ArgumentOutOfRangeException.
			propertyName = propertyName.Substring(0, 1).ToLower() + propertyName.Substring(1);

			// Searches public and non-public instance fields of the runtime type.
			FieldInfo fi = styleProperty.GetType().GetField(propertyName,BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance);

			if (fi == null)
			{
                throw new Exception("Specified property does not have a field with matching name in styleProperty");
			}

			// The check is made on the type declaring the field, found by the interface's full
			// name.
			if (fi.DeclaringType.GetInterface(typeof(IStyleProperty).FullName) == null)
			{
                throw new Exception("Specified property found but it does not implement IStyleProperty");
			}

			object value = fi.GetValue(styleProperty);

			if (value != null)
			{
				((IStyleProperty)value).ClearLocalValue();
			}
		}

		/// <summary>
		/// A null child gives false; a basic child reports IsLocal, and a composite reports
		/// HasLocalValue, which recurses through nested composites.
		/// </summary>
		public static bool CompositeTypePropertyHasLocalValue(ICompositeTypeStyleProperty styleProperty, string propertyName)
		{
			propertyName = propertyName.Substring(0, 1).ToLower() + propertyName.Substring(1);

			FieldInfo fi = styleProperty.GetType().GetField(propertyName,BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance);

			if (fi == null)
			{
                throw new Exception("Specified property does not have a field with matching name in styleProperty");
			}

			if (fi.DeclaringType.GetInterface(typeof(IStyleProperty).FullName) == null)
			{
                throw new Exception("Specified property found but it does not implement IStyleProperty");
			}

			object value = fi.GetValue(styleProperty);

			if (value == null)
			{
				return false;
			}

			if (value is IBasicTypeStyleProperty)
			{
				return ((IBasicTypeStyleProperty)value).IsLocal;
			}
			else if (value is ICompositeTypeStyleProperty)
			{
				return ((ICompositeTypeStyleProperty)value).HasLocalValue;
			}
			else
			{
                throw new Exception("Specified property is IStyleProperty but it does not implement neither IBasicTypeStyleProperty nor ICompositeTypeStyleProperty and therefore cannot be analyzed by this method");
			}
		}
			#region Composite helpers

		// The composites (Style, OutlineProperties, FillProperties, TextProperties) keep their
		// basic properties in a fixed order; these helpers work on two such lists side by side.

		internal static bool HasLocalValue(IStyleProperty[] properties)
		{
			// Returns true at the first local child and false for an empty array. Anything not
			// basic is cast to ICompositeTypeStyleProperty, so any other IStyleProperty throws
			// InvalidCastException.
			foreach (IStyleProperty property in properties)
			{
				if (property is IBasicTypeStyleProperty ? ((IBasicTypeStyleProperty)property).IsLocal : ((ICompositeTypeStyleProperty)property).HasLocalValue)
					return true;
			}
			return false;
		}

		internal static void ClearLocalValues(IStyleProperty[] properties)
		{
			foreach (IStyleProperty property in properties)
				property.ClearLocalValue();
		}

		/// <summary>
		/// False leaves children that are already local unchanged.
		/// </summary>
		internal static void Localize(IStyleProperty[] properties, bool replaceCurrentLocalValue)
		{
			foreach (IStyleProperty property in properties)
				property.Localize(replaceCurrentLocalValue);
		}

		/// <summary>
		/// Sets each property's external source to the matching property of the external list;
		/// a null list removes the external sources.
		/// </summary>
		internal static void SetExternalSources(IStyleProperty[] properties, IStyleProperty[] externals, bool keepLocalValue)
		{
			// externals is read at the same index, so it must be at least as long as properties.
			// StyleOutlineColor and StyleStringAlignment turn a source of the wrong type into
			// null.
			for (int i = 0; i < properties.Length; i++)
				properties[i].SetExternalSource(externals != null ? externals[i] : null, keepLocalValue);
		}

		/// <summary>
		/// Copies the local state (value and flag) of each basic property to the matching one.
		/// </summary>
		internal static void CopyLocalValues(IBasicTypeStyleProperty[] source, IBasicTypeStyleProperty[] destination)
		{
			// Loops over source's length, so destination must be at least as long. A non-local
			// source child clears the destination's local value instead of copying its inherited
			// value.
			for (int i = 0; i < source.Length; i++)
			{
				if (source[i].IsLocal)
					destination[i].Local = source[i].CloneCurrentValue();
				else
					destination[i].ClearLocalValue();
			}
		}

		/// <summary>
		/// Returns true when every basic property has the same current value as the matching one.
		/// </summary>
		internal static bool CompareValues(IBasicTypeStyleProperty[] first, IBasicTypeStyleProperty[] second)
		{
			for (int i = 0; i < first.Length; i++)
			{
				// object.Equals compares the boxed Current values, so enum values such as
				// StringAlignment compare by value; empty arrays give true.
				if (!object.Equals(first[i].Current, second[i].Current))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Makes local every inherited value that differs from the matching property of the other list.
		/// </summary>
		internal static void LocalizeDifference(IBasicTypeStyleProperty[] properties, IBasicTypeStyleProperty[] other)
		{
			for (int i = 0; i < properties.Length; i++)
			{
				// Only inheriting children change: Localize(false) copies their source's value
				// into Local. For example, a child inheriting Black, compared with Red, becomes
				// local Black.
				if (!properties[i].IsLocal && !object.Equals(properties[i].Current, other[i].Current))
					properties[i].Localize(false);
			}
		}

		/// <summary>
		/// Merges two lists: a value local on either side becomes local, this side winning.
		/// </summary>
		internal static void MergeLocalValues(IBasicTypeStyleProperty[] destination, IBasicTypeStyleProperty[] first, IBasicTypeStyleProperty[] second)
		{
			// first wins over second; when neither is local, the destination child is left as it
			// is rather than cleared.
			for (int i = 0; i < destination.Length; i++)
			{
				if (first[i].IsLocal)
					destination[i].Local = first[i].CloneCurrentValue();
				else if (second[i].IsLocal)
					destination[i].Local = second[i].CloneCurrentValue();
			}
		}

		/// <summary>
		/// Children that do not implement IDisposable are skipped.
		/// </summary>
		internal static void Dispose(IStyleProperty[] properties)
		{
			foreach (IStyleProperty property in properties)
			{
				if (property is IDisposable)
					((IDisposable)property).Dispose();
			}
		}

		/// <summary>
		/// Writes the local flag of each basic property and, for a local one, its value.
		/// </summary>
		internal static void WriteLocalValues(StructuredSerializationArchive archive, IBasicTypeStyleProperty[] properties)
		{
			// Layout: version, count, then for each child a local flag, followed by its value only
			// when that flag is true.
			archive.WriteVersion(1, 0, 0, 0);
			archive.Write(properties.Length);
			foreach (IBasicTypeStyleProperty property in properties)
			{
				archive.Write(property.IsLocal);
				if (property.IsLocal)
					WriteValue(archive, property, property.Local);
			}
		}

		/// <summary>
		/// Reads what WriteLocalValues wrote and sets the local values.
		/// </summary>
		internal static void ReadLocalValues(StructuredDeserializationArchive archive, IBasicTypeStyleProperty[] properties)
		{
			// Uses the stored count, not properties.Length, so properties must hold at least that
			// many children in the written order.
			archive.ReadVersion(1, 0, 0, 0);
			int count = archive.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				if (archive.ReadBoolean())
				{
					// ReadValue picks the decoder from this child's type, mirroring WriteValue.
					object value = ReadValue(archive, properties[i]);
					properties[i].Local = value;
				}
				else
				{
					properties[i].ClearLocalValue();
				}
			}
		}

		private static void WriteValue(StructuredSerializationArchive archive, IBasicTypeStyleProperty property, object value)
		{
			// Property types with their own encoding are checked first; the Color, bool and enum
			// branches below serve the other types, such as StyleOutlineColor and
			// StyleStringAlignment.
			if (property is StyleFont)
			{
				Font font = value as Font;
				// A presence flag comes first, so a null font reads back as null.
				archive.Write(font != null);
				if (font != null)
				{
					archive.Write(font.FontFamily.Name);
					archive.Write(font.Size);
					archive.Write((int)font.Style);
					archive.Write((int)font.Unit);
					archive.Write((int)font.GdiCharSet);
				}
			}
			else if (property is StyleImage)
				archive.WriteObject(value);
			else if (property is StyleLineCap)
				DomSerializationHelper.WriteLineCap(archive, (LineCap)value);
			else if (property is StyleLineWeight)
				DomSerializationHelper.WriteLineWeight(archive, (LineWeight)value);
			else if (property is StyleMeasurementUnit)
				DomSerializationHelper.WriteMeasurementUnit(archive, (MeasurementUnit)value);
			else if (property is StyleMeasurementUnitExtended)
				DomSerializationHelper.WriteMeasurementUnitExtended(archive, (MeasurementUnitExtended)value);
			else if (property is StyleMargins2D)
				DomSerializationHelper.WriteMargins2D(archive, (Margins2D)value);
			else if (property is StyleMargins2DExtended)
			{
				// Same presence flag as for fonts.
				archive.Write(value != null);
				if (value != null)
					DomSerializationHelper.WriteMargins2DExtended(archive, (Margins2DExtended)value);
			}
			else if (value is Color)
				archive.Write((Color)value);
			else if (value is bool)
				archive.Write((bool)value);
			else if (value is Enum)
				archive.Write(Convert.ToInt32(value));
			else
				throw new NotSupportedException("Style property " + property.GetType().Name + " cannot be serialized");
		}

		private static object ReadValue(StructuredDeserializationArchive archive, IBasicTypeStyleProperty property)
		{
			if (property is StyleFont)
			{
				if (!archive.ReadBoolean())
					return null;
				string familyName = archive.ReadString();
				float size = archive.ReadSingle();
				FontStyle style = (FontStyle)archive.ReadInt32();
				GraphicsUnit unit = (GraphicsUnit)archive.ReadInt32();
				// GdiCharSet was written as an int, and the cast narrows it back to a byte.
				byte charSet = (byte)archive.ReadInt32();
				return new Font(familyName, size, style, unit, charSet);
			}
			if (property is StyleImage)
				return archive.ReadObject() as ImageDescriptor;
			if (property is StyleLineCap)
				return DomSerializationHelper.ReadLineCap(archive);
			if (property is StyleLineWeight)
				return DomSerializationHelper.ReadLineWeight(archive);
			if (property is StyleMeasurementUnit)
				return DomSerializationHelper.ReadMeasurementUnit(archive);
			if (property is StyleMeasurementUnitExtended)
				return DomSerializationHelper.ReadMeasurementUnitExtended(archive);
			if (property is StyleMargins2D)
				return DomSerializationHelper.ReadMargins2D(archive);
			if (property is StyleMargins2DExtended)
				return archive.ReadBoolean() ? DomSerializationHelper.ReadMargins2DExtended(archive) : null;

			// With no value to inspect yet, the default value's type selects the decoder: Color
			// for StyleOutlineColor and StringAlignment for StyleStringAlignment.
			object current = property.DefaultLocalValue;
			if (current is Color)
				return archive.ReadColor();
			if (current is bool)
				return archive.ReadBoolean();
			// Enum.ToObject rebuilds a value of the exact enum type from the stored int.
			if (current is Enum)
				return Enum.ToObject(current.GetType(), archive.ReadInt32());
			throw new NotSupportedException("Style property " + property.GetType().Name + " cannot be deserialized");
		}

		#endregion
	}
}
