/*
 * Wraps a System.Drawing.Font as a style property that either holds its own local font or follows
 * another StyleFont as its external source, with storage, reference switching and events inherited
 * from BaseStyleReferenceType. A local font is range-checked on its point size when the property
 * sits under a Style. The copy paths (CloneCurrentValue, CopyValue, and through them Clone and
 * Merge) clone Font objects instead of handing over the same instance. CopyValue raises changing
 * and changed events on the target only when the current fonts differ, and keeps the target's
 * external-source hooks in step with its local or reference state.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace IxdaLio.DrariRix
{
	public sealed class StyleFont : BaseStyleReferenceType, IBasicTypeStyleProperty	{
		/// <summary>
		/// One instance shared by every StyleFont through DefaultValue, so callers all receive the
		/// same Font object, not a copy.
		/// </summary>
		private static Font DefaultFont = new Font(FontFamily.GenericSansSerif, 10);
		private static FontConverter FontConverter = new FontConverter();

        /// <summary>
        /// Gets or sets maximum supported font size in points
        /// </summary>
        public const float MaxFontSizeInPoints = 500;
        /// <summary>
        /// Gets or sets minimum supported font size in points
        /// </summary>
        public const float MinFontSizeInPoints = 1;

		public StyleFont(string name): base(name) { 
			InitializationCompleted = true;
		}

		public StyleFont(): base() { InitializationCompleted = true; }

		public StyleFont(string name, BaseStyleProperty parent): base(name, parent) { 
			InitializationCompleted = true;
		}

		public StyleFont(string name, StyleFont external): base(name, external) { 
			InitializationCompleted = true;
		}

		public StyleFont(string name, Font local): base(name, local) { 
			InitializationCompleted = true;
		}

		public StyleFont(string name, BaseStyleProperty parent, StyleFont external): base(name, parent, external) { 
			InitializationCompleted = true;
		}

		public StyleFont(string name, BaseStyleProperty parent, Font local): base(name, parent, local) { 
			InitializationCompleted = true;
		}

		public StyleFont(string name, Font local, StyleFont external): base(name, local, external) { 
			InitializationCompleted = true;
		}

		public StyleFont(string name, BaseStyleProperty parent, Font local, StyleFont external): 
			base(name, parent, local, external) { 
			InitializationCompleted = true;
		}

		/// <summary>
		/// Exposes the static default font through the interface, so generic code can read a
		/// default without knowing the concrete property type.
		/// </summary>
		[Hookable(false), Recordable(false)]
		object IBasicTypeStyleProperty.DefaultLocalValue {
			get { return DefaultValue; }
		}

		/// <summary>
		/// Gets current value of the property;  
		/// if the property is a reference then returns its target value; 
		/// if the property is a reference and its target is null then returns reference's default value.
		/// </summary>
		[Browsable(false), Hookable(false)]
		public Font Current {
			// The as cast yields null rather than throwing when the stored base value is not a
			// Font.
			get { return base.Current as Font; }
		}

		/// <summary>
		/// Gets <b>Font.DefaultFont</b> object. It's a shortcut for StyleFont.DefaultFont.
		/// </summary>
		[Recordable(false), Hookable(false)]
		public static Font DefaultValue {
			get { return DefaultFont; }
		}

		/// <summary>
		/// Gets external value of the property for references
		/// and throws an exception for non-references
		/// </summary>
		[Browsable(false), Hookable(false)]
		public Font External {
			// A direct cast, so a non-Font base value throws InvalidCastException here instead of
			// returning null.
			get { return (Font)base.External; }
		}
		
		/// <summary>
		/// Gets or sets local value of property. 
		/// It doesn't care about property's reference status.
		/// </summary>
		[Browsable(false)]
		public Font Local {
			get { return (Font)base.Local; }
			set { 
				// The size check runs only for a non-null font when the root is a Style; assigning
				// null, or assigning outside a Style, skips it. Both bounds are inclusive: 0.5pt
				// throws, while 1pt and 500pt pass.
				if ((value != null) && (Root is Style)) { 
					float sizeInPoints = value.SizeInPoints;
					if ((sizeInPoints < StyleFont.MinFontSizeInPoints) || (sizeInPoints > StyleFont.MaxFontSizeInPoints)) { 
						string[] msgPart = { "Specified font size is out of acceptable range from ", 
											   StyleFont.MinFontSizeInPoints.ToString(), "pt to ", 
											   StyleFont.MaxFontSizeInPoints.ToString(), "pt " };
						throw new ArgumentOutOfRangeException("FontSize", sizeInPoints.ToString(), String.Concat(msgPart));
					}
				}
				base.Local = value;
			}
		}

		public override object Clone() {
			StyleFont result = null;
			// Starts from an empty property with the same name and parent; CopyValue then supplies
			// the external reference, a cloned local font and the local flag.
			if (Parent == null) result = new StyleFont(Name);
			else result = new StyleFont(Name, Parent);
			
			CopyValue(result);
			return result;
		}

		public Font CloneCurrentValue() {
			Font cur = Current;
			if (cur != null)
				return (Font)cur.Clone();
			return null;
		}

		public void CopyValue(StyleFont copyTo) {
			// Font does not overload ==, so this is reference equality: two distinct but identical
			// fonts still count as a change and raise events.
			bool valueChanged = !(Current == copyTo.Current);
			if (valueChanged)
				copyTo.RaiseValueChangingEvent(copyTo);

			// While the target is a reference, it unhooks from its old source before the swap and
			// hooks into the new one after; a local target stays unhooked.
			if (copyTo.externalValue != externalValue) {
				if (!copyTo.IsLocal) copyTo.UnhookExternalSourceEvents();
				copyTo.externalValue = externalValue;
				if (!copyTo.IsLocal) copyTo.HookExternalSourceEvents();
			}

			if (localValue != null)
				copyTo.localValue = (Font)((Font)localValue).Clone();
			else
				copyTo.localValue = null;

			// Flipping the flag also flips the subscription: becoming local unhooks from the
			// source, becoming a reference hooks into it.
			if (copyTo.isLocalValue != isLocalValue) {
				copyTo.isLocalValue = isLocalValue;
				if (copyTo.IsLocal) copyTo.UnhookExternalSourceEvents();
				else copyTo.HookExternalSourceEvents();
			}
			
			if (valueChanged)
				copyTo.RaiseValueChangedEvent(copyTo);
	   }

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent) { 
			return Merge((StyleFont)mergeWith, parent);
		}

		public StyleFont Merge(StyleFont mergeWith, BaseStyleProperty parent) {
			// On a name conflict this property's name wins unless it is empty. The external source
			// is chosen the same way: this side's wins unless it is null.
			string newName = (Name == mergeWith.Name) ? Name :
							   ((Name.Length == 0) ? mergeWith.Name : Name);
			StyleFont newExternal = ((object)externalValue == (object)mergeWith.externalValue) ? (StyleFont)externalValue :
									  ((externalValue == null) ? (StyleFont)mergeWith.externalValue : (StyleFont)externalValue);

			// The result is local if either side is local, taking a clone of this side's current
			// font when it is local and otherwise the other side's. The constructor overload is
			// picked by which of parent and external are present.
			if (IsLocal || mergeWith.IsLocal) {
				Font newLocal = (IsLocal) ? CloneCurrentValue() : mergeWith.CloneCurrentValue();
				if ((parent != null) && (newExternal != null))
					return new StyleFont(newName, parent, newLocal, newExternal);
				else if (parent != null)
					return new StyleFont(newName, parent, newLocal);
				else return (newExternal != null) ? new StyleFont(newName, newLocal, newExternal) : new StyleFont(newName, newLocal);
			} else { 
				if ((parent != null) && (newExternal != null))
					return new StyleFont(newName, parent, newExternal);
				else if (parent != null)
					return new StyleFont(newName, parent);
				else return (newExternal != null) ? new StyleFont(newName, newExternal) : new StyleFont(newName);
			}
		}

		public static implicit operator Font(StyleFont obj) { 
			// A null wrapper throws instead of converting to a null Font.
			if (obj == null) throw new ArgumentNullException("obj");
			return obj.Current;
		}

		public void SetExternalSource(StyleFont external, bool keepLocalValue) { 
			base.SetExternalSource(external, keepLocalValue);
		}
	}
}
