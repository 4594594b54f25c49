using System;
using System.Reflection;

namespace IxdaLio.DrariRix
{

	/// <summary>
	/// Works on composite styles through reflection: a property name maps to a field with its first
	/// letter lower-cased.
	/// </summary>
	public sealed class StylePropertyHelper
	{
		private StylePropertyHelper()
		{
		}

		public static void ClearCompositeTypePropertyLocalValue(ICompositeTypeStyleProperty styleProperty, string propertyName)
		{
			// "FontColor" is looked up as field "fontColor"; an empty name throws from Substring.
			propertyName = propertyName.Substring(0, 1).ToLower() + propertyName.Substring(1);

			FieldInfo fi = styleProperty.GetType().GetField(propertyName,BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance);

			if (fi == null)
			{
                throw new Exception("Specified property does not have a field with matching name in styleProperty");
			}

			// The check is on the type that declares the field, not on the field's own type.
			if (fi.DeclaringType.GetInterface(typeof(IStyleProperty).FullName) == null)
			{
                throw new Exception("Specified property found but it does not implement IStyleProperty");
			}

			object value = fi.GetValue(styleProperty);

			// A null field is skipped, as there is nothing local to clear.
			if (value != null)
			{
				((IStyleProperty)value).ClearLocalValue();
			}
		}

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

			// A field left null counts as having no local value.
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
	}
}
