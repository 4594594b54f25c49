/*
 * Wraps an ImageDescriptor as a style property that holds a local descriptor or follows another
 * StyleImage, using the storage, reference and event handling of BaseStyleReferenceType. Its
 * default is null, so an unset property yields no image. The copy paths clone descriptors with
 * ImageDescriptor.Clone, and Merge and Clone build new properties on top of them. RotateFlip calls
 * Localize(false) and then rotates the local descriptor's image in place.
 */
using System;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	public sealed class StyleImage: BaseStyleReferenceType, IBasicTypeStyleProperty	{
		public StyleImage(): base() { 
			InitializationCompleted = true;
		}

		public StyleImage(string name): base(name) { 
			InitializationCompleted = true;
		}

		public StyleImage(string name, BaseStyleProperty parent): base(name, parent) { 
			InitializationCompleted = true;
		}

		public StyleImage(string name, ImageDescriptor local): base(name, local) { 
			InitializationCompleted = true;
		}

		public StyleImage(string name, StyleImage external): base(name, external) { 
			InitializationCompleted = true;
		}

		public StyleImage(string name, BaseStyleProperty parent, ImageDescriptor local): 
			base(name, parent, local) { 
			InitializationCompleted = true;
		}

		public StyleImage(string name, BaseStyleProperty parent, StyleImage external): 
			base(name, parent, external) { 
			InitializationCompleted = true;
		}

		public StyleImage(string name, ImageDescriptor local, StyleImage external): base(name, local, external) { 
			InitializationCompleted = true;
		}

		public StyleImage(string name, BaseStyleProperty parent, ImageDescriptor local, StyleImage external):
			base(name, parent, local, external) { 
			InitializationCompleted = true;
		}

		[Hookable(false), Recordable(false)]
		object IBasicTypeStyleProperty.DefaultLocalValue {
			// Always null, since DefaultValue is null.
			get { return DefaultValue; }
		}

		/// <summary>
		/// Gets current value of the property;  
		/// if the property is a reference then returns its target value; 
		/// if the property is a reference and its target is null then returns reference's default value.
		/// </summary>
		[Browsable(false), Hookable(false)]
		public ImageDescriptor Current {
			// The as cast returns null rather than throwing when the base value is not an
			// ImageDescriptor.
			get { return base.Current as ImageDescriptor; }
		}

		/// <summary>
		/// Gets null. This is a shortcut for StyleImage.DefaultValue.
		/// </summary>
		public static ImageDescriptor DefaultValue {
			get { return null; }
		}

		/// <summary>
		/// Gets external value of the property for references
		/// and throws an exception for non-references
		/// </summary>
		[Browsable(false), Hookable(false)]
		public ImageDescriptor External {
			// A direct cast: a stored value of another type throws InvalidCastException.
			get { return (ImageDescriptor)base.External; }
		}
		
		/// <summary>
		/// Gets or sets local value of property. 
		/// It doesn't care about property's reference status.
		/// </summary>
		[Browsable(false), Hookable(false)]
		public ImageDescriptor Local {
			get { return (ImageDescriptor)base.Local; }
			set { 
				base.Local = value;
			}
		}

		public override object Clone() {
			StyleImage result = null;
			// A bare instance with the same name and parent, filled by CopyValue.
			if (Parent == null) result = new StyleImage(Name);
			else result = new StyleImage(Name, Parent);
			
			CopyValue(result);
			return result;
		}

		public ImageDescriptor CloneCurrentValue() {
			ImageDescriptor cur = Current;
			if (cur != null)
				return (ImageDescriptor)cur.Clone();
			return null;
		}

		public void CopyValue(StyleImage copyTo) {
			// Events on the target fire only when the two current values compare unequal with ==.
			bool valueChanged = !(Current == copyTo.Current);
			if (valueChanged)
				copyTo.RaiseValueChangingEvent(copyTo);

			// A reference target moves its hooks from the old source to the new one; a local
			// target is left unhooked.
			if (copyTo.externalValue != externalValue) {
				if (!copyTo.IsLocal) copyTo.UnhookExternalSourceEvents();
				copyTo.externalValue = externalValue;
				if (!copyTo.IsLocal) copyTo.HookExternalSourceEvents();
			}

			// The local descriptor is cloned so the target gets its own descriptor, not this
			// one's.
			if (localValue != null)
				copyTo.localValue = (ImageDescriptor)((ImageDescriptor)localValue).Clone();
			else
				copyTo.localValue = null;

			// The target's hooks follow its new mode: local means unhooked, reference means
			// hooked.
			if (copyTo.isLocalValue != isLocalValue) {
				copyTo.isLocalValue = isLocalValue;
				if (copyTo.IsLocal) copyTo.UnhookExternalSourceEvents();
				else copyTo.HookExternalSourceEvents();
			}

			if (valueChanged)
				copyTo.RaiseValueChangedEvent(copyTo);
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent) { 
			return Merge((StyleImage)mergeWith, parent);
		}

		public StyleImage Merge(StyleImage mergeWith, BaseStyleProperty parent) {
			string newName = (Name == mergeWith.Name) ? Name :
							   ((Name.Length == 0) ? mergeWith.Name : Name);
			// The object casts force reference comparison of the stored sources; this side's
			// source wins unless it is null.
			StyleImage newExternal = ((object)externalValue == (object)mergeWith.externalValue) ? (StyleImage)externalValue :
									   ((externalValue == null) ? (StyleImage)mergeWith.externalValue : (StyleImage)externalValue);

			// If either side is local the result is local, with a cloned descriptor taken from
			// this side when it is local and from the other side otherwise.
			if (IsLocal || mergeWith.IsLocal) {
				ImageDescriptor newLocal = (IsLocal) ? CloneCurrentValue() : mergeWith.CloneCurrentValue();
				if ((parent != null) && (newExternal != null))
					return new StyleImage(newName, parent, newLocal, newExternal);
				else if (parent != null)
					return new StyleImage(newName, parent, newLocal);
				else return (newExternal != null) ? new StyleImage(newName, newLocal, newExternal) : new StyleImage(newName, newLocal);
			} else { 
				if ((parent != null) && (newExternal != null))
					return new StyleImage(newName, parent, newExternal);
				else if (parent != null)
					return new StyleImage(newName, parent);
				else return (newExternal != null) ? new StyleImage(newName, newExternal) : new StyleImage(newName);
			}
		}

		public static implicit operator ImageDescriptor(StyleImage obj) { 
			// A null wrapper throws rather than converting to a null descriptor.
			if (obj == null) throw new ArgumentNullException("obj");
			return obj.Current;
		}

		public void RotateFlip(System.Drawing.RotateFlipType rotateFlipType) {
			// Localize(false) runs first so the rotation applies to this property's local
			// descriptor. If Local is still null afterwards, reading Image throws
			// NullReferenceException.
			Localize(false);
			Local.Image.RotateFlip(rotateFlipType);
		}

		public void SetExternalSource(StyleImage external, bool keepLocalValue) { 
			base.SetExternalSource(external, keepLocalValue);
		}
	}
}
