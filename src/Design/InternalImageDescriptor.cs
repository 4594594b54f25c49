using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.IO;
using System.ComponentModel;
using System.Reflection;

using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix.Design
{
    ///-------------------------------------------------------------------
    /// <summary>
    ///   This is an image descriptor type converter.</summary>
    ///-------------------------------------------------------------------
    [Description("Image Descriptor Converter class.")]
    public class ImageDescriptorConverter : TypeConverter
    {
        ///-------------------------------------------------------------------
        /// <summary>
        ///   Determines if the value can be converted from the given source type.</summary>
        ///
        /// <param name="context">
        ///   This is the descriptor context.</param>
        /// <param name="sourceType">
        ///   This is the source type to convert from.</param>
        ///
        /// <returns>
        ///   This returns true if the value can be converted from the source type.</returns>
        ///-------------------------------------------------------------------
        [Description("Determines if the value can be converted from the given source type.")]
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Image here also admits subclasses when the source type is exactly Image; a Bitmap's
            // runtime type falls to the base check.
            return (sourceType == typeof(byte[]) || sourceType == typeof(Image) || base.CanConvertFrom(context, sourceType));
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   Determines if the given value can be converted to the given destination type.</summary>
        ///
        /// <param name="context">
        ///   This is the descriptor context.</param>
        /// <param name="destinationType">
        ///   This is the destination type to convert to.</param>
        ///
        /// <returns>
        ///   This returns true if the value can be converted to the destination type.</returns>
        ///-------------------------------------------------------------------
        [Description("Determines if the value can be converted to the given destination type.")]
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(byte[]) || destinationType == typeof(Image) || base.CanConvertTo(context, destinationType));
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   Converts the source object to a value.</summary>
        ///
        /// <param name="context">
        ///   This is the descriptor context.</param>
        /// <param name="culture">
        ///   The culture to convert to.</param>
        /// <param name="value">
        ///   This is the object to convert to a value.</param>
        ///
        /// <returns>
        ///   This returns the converted value or null if unable to convert.</returns>
        ///-------------------------------------------------------------------
        [Description("Converts the value from the given source object.")]
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is byte[])
            {
                // Conversion from raw bytes and from an Image both wrap the input in a new
                // ImageDescriptor.
                return new ImageDescriptor(value as byte[]);
            }
            else if (value is Image)
            {
                return new ImageDescriptor(value as Image);
            }
            return base.ConvertFrom(context, culture, value);
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   Converts the given value to the given destination type.</summary>
        ///
        /// <param name="context">
        ///   This is the descriptor context.</param>
        /// <param name="culture">
        ///   The culture to convert to.</param>
        /// <param name="value">
        ///   This is the object to convert.</param>
        /// <param name="destinationType">
        ///   This is the destination type to convert to.</param>
        ///
        /// <returns>
        ///   This returns the object as the destination type.</returns>
        ///-------------------------------------------------------------------
        [Description("Converts the given value to the given destination type.")]
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // The string form is the Image's ToString, so the grid shows the image type
                    // name rather than its content.
                    return (value as ImageDescriptor).Image.ToString();
                }
                else
                {
                    // A null value is shown as "None".
                    return "None";
                }
            }
            else if (destinationType == typeof(byte[]))
            {
                // When the original file bytes are kept, a copy of them is returned as is, so
                // there is no re-encoding and no loss.
                if (value != null && (value as ImageDescriptor).Source != null)
                {
                    return (value as ImageDescriptor).Source.Clone();
                }
                else if (value == null)
                {
                    // Null becomes an empty array, not null.
                    return new byte[0];
                }
                bool bIsIcon = false;
                MemoryStream stream = new MemoryStream();
                Image image = (value as ImageDescriptor).Image;
                if (image.RawFormat.Equals(ImageFormat.Icon) == true)
                {
                    // Icons are redrawn onto a Bitmap because GDI+ has no icon encoder. The copy
                    // is owned here and disposed below.
                    image = new Bitmap(image, image.Width, image.Height);
                    bIsIcon = true;
                }
                ImageFormat format = image.RawFormat;
                // JPEG is stored as PNG so that saving again does not lose more quality.
                if (format.Equals(ImageFormat.Jpeg) == true)
                {
                    format = ImageFormat.Png;
                }
                ImageCodecInfo info = this.FindEncoder(format);
                if (info == null)
                {
                    // Any format with no installed encoder, such as a memory bitmap, falls back to
                    // PNG.
                    info = this.FindEncoder(ImageFormat.Png);
                }
                image.Save(stream, info, null);
                stream.Close();
                if (bIsIcon == true)
                {
                    image.Dispose();
                }
                // ToArray still works after Close on a MemoryStream.
                return stream.ToArray();
            }
            else if (destinationType == typeof(Image))
            {
                // The descriptor's own Image is returned, not a copy; the caller must not dispose
                // it.
                return (value as ImageDescriptor).Image;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   Finds the image codec encoder given the image format.</summary>
        ///
        /// <param name="format">
        ///   This is the image format to find the image encoder for.</param>
        ///
        /// <returns>
        ///   This returns the image codec info if it is found, else null.</returns>
        ///-------------------------------------------------------------------
        [Description("Finds the image codec encoder for the given image format.")]
        private ImageCodecInfo FindEncoder(ImageFormat format)
        {
            ImageCodecInfo[] imageEncoders = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < imageEncoders.Length; i++)
            {
                // Encoders are matched by the ImageFormat GUID against the codec FormatID.
                if (imageEncoders[i].FormatID.Equals(format.Guid) == true)
                {
                    return imageEncoders[i];
                }
            }
            return null;
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This gets the property descriptors for the given value and filter
        ///   attributes.</summary>
        ///
        /// <param name="context">
        ///   This is the descriptor context.</param>
        /// <param name="value">
        ///   This is the object whose properties are to be extracted.</param>
        /// <param name="attributes">
        ///   These are the attributes to search for.</param>
        ///
        /// <returns>
        ///   This returns the property descriptor collection.</returns>
        ///-------------------------------------------------------------------
        [Description("Gets the properties descriptors for the given value and attributes.")]
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // The child rows are Image's properties, each wrapped so that it reads through the
            // descriptor's Image.
            PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(typeof(Image), attributes);
            PropertyDescriptorCollection collection = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
            foreach (PropertyDescriptor descriptor in descriptors)
            {
                // The wrapper redirects each call from the ImageDescriptor to its inner Image.
                collection.Add(new ImageDescriptorPropertyDescriptor(descriptor));
            }
            return collection;
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This indicates whether or not properties are available for the
        ///   object in the context.</summary>
        ///
        /// <param name="context">
        ///   This is the descriptor context.</param>
        ///
        /// <returns>
        ///   This returns true if properties are available for the given context,
        ///   else false.</returns>
        ///-------------------------------------------------------------------
        [Description("Determines if GetProperties is supported.")]
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   Initializes a new instance of the ImageDescriptorConverter class.</summary>
        ///-------------------------------------------------------------------
        public ImageDescriptorConverter()
        {
        }
    }

    ///-------------------------------------------------------------------
    /// <summary>
    ///   This is a property descriptor for image descriptors.</summary>
    ///-------------------------------------------------------------------
    [Description("Image Descriptor Property Descriptor class.")]
    internal class ImageDescriptorPropertyDescriptor : PropertyDescriptor
    {
        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the inner descriptor.</summary>
        ///-------------------------------------------------------------------
        [Description("The inner property descriptor.")]
        private PropertyDescriptor      inner;

        ///-------------------------------------------------------------------
        /// <summary>
        ///   Initializes a new instance of the ImageDescriptorPropertyDescriptor class.</summary>
        ///
        /// <param name="inner">
        ///   This is the inner property descriptor.</param>
        ///-------------------------------------------------------------------
        [Description("Constructor.")]
        public ImageDescriptorPropertyDescriptor(PropertyDescriptor inner)
            : base(inner)
        {
            this.inner  = inner;
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This adds a value changed handler.</summary>
        ///
        /// <param name="component">
        ///   This is the component to add the value changed handler for.</param>
        /// <param name="handler">
        ///   This is the value changed handler.</param>
        ///-------------------------------------------------------------------
        [Description("Adds a ValueChanged event handler for the component to monitor changes.")]
        public override void AddValueChanged(object component, EventHandler handler)
        {
            if (component == null)
            {
                this.inner.AddValueChanged(null, handler);
            }
            else
            {
                // The handler is attached to the wrapped Image, which is the component the inner
                // descriptor knows.
                this.inner.AddValueChanged((component as ImageDescriptor).Image, handler);
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This indicates whether or not a value can be reset.</summary>
        ///
        /// <param name="component">
        ///   This is the component to check.</param>
        ///
        /// <returns>
        ///   This returns true if the value can be reset, else false.</returns>
        ///-------------------------------------------------------------------
        [Description("Determines if the value for the property descriptor for the given object can be reset.")]
        public override bool CanResetValue(object component)
        {
            if (component == null)
            {
                return this.inner.CanResetValue(null);
            }
            else
            {
                return this.inner.CanResetValue((component as ImageDescriptor).Image);
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This creates a attribute collection for the attributes in the
        ///   attribute array.</summary>
        ///
        /// <returns>
        ///   This returns the attribute collection.</returns>
        ///-------------------------------------------------------------------
        [Description("Creates the attribute collection from the array of attributes.")]
        protected override AttributeCollection CreateAttributeCollection()
        {
            // CreateAttributeCollection is protected, so it can only be reached by reflection; it
            // must be declared on the inner descriptor's runtime type hierarchy or info is null.
            MethodInfo info = this.inner.GetType().GetMethod("CreateAttributeCollection", BindingFlags.NonPublic | BindingFlags.Instance);
            return info.Invoke(this.inner, new object[0]) as AttributeCollection;
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This determines if the given object equals this one.</summary>
        ///
        /// <param name="obj">
        ///   This the object to check against this.</param>
        ///
        /// <returns>
        ///   This returns true if the objects are equal, else false.</returns>
        ///-------------------------------------------------------------------
        [Description("Determines if the given object equals this object.")]
        public override bool Equals(object obj)
        {
            // Equality and hash code are the inner descriptor's, so a wrapper and its inner
            // descriptor count as the same property in collections.
            return this.inner.Equals(obj);
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This fills the attribute list given an array list to append the
        ///   attributes to.</summary>
        ///
        /// <param name="attributeList">
        ///   This is the array list to append the attributes to.</param>
        ///-------------------------------------------------------------------
        [Description("Fills the list of attributes for the property descriptor.")]
        protected override void FillAttributes(System.Collections.IList attributeList)
        {
            // FillAttributes is protected on PropertyDescriptor and is called through reflection
            // for the same reason.
            MethodInfo info = this.inner.GetType().GetMethod("FillAttributes", BindingFlags.NonPublic | BindingFlags.Instance);
            info.Invoke(this.inner, new object[] { attributeList });
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This gets the child property descriptors given the instance.</summary>
        ///
        /// <param name="instance">
        ///   This is the instance to get the child properties for.</param>
        /// <param name="filter">
        ///   This filter to use for searching.</param>
        ///
        /// <returns>
        ///   This returns the property descriptor collection.</returns>
        ///-------------------------------------------------------------------
        [Description("Gets the child property for the given instance and filter.")]
        public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
        {
            // A null instance throws here, unlike the other members, which pass null through.
            return this.inner.GetChildProperties((instance as ImageDescriptor).Image, filter);
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This gets the editor object, if any.</summary>
        ///
        /// <param name="editorBaseType">
        ///   This is the type of editor.</param>
        ///
        /// <returns>
        ///   This returns the editor object.</returns>
        ///-------------------------------------------------------------------
        [Description("Gets the editor for the property descriptor.")]
        public override object GetEditor(Type editorBaseType)
        {
            return this.inner.GetEditor(editorBaseType);
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This gets the hash code.</summary>
        ///
        /// <returns>
        ///   This returns the hash code.</returns>
        ///-------------------------------------------------------------------
        [Description("Gets the hash code for the property descriptor.")]
        public override int GetHashCode()
        {
            return this.inner.GetHashCode();
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This gets the value for the given component.</summary>
        ///
        /// <param name="component">
        ///   This is the component to get the value for.</param>
        ///
        /// <returns>
        ///   This returns the value of component.</returns>
        ///-------------------------------------------------------------------
        [Description("Gets the value for the property descriptor on the given object.")]
        public override object GetValue(object component)
        {
            if (component == null)
            {
                return this.inner.GetValue(null);
            }
            else
            {
                return this.inner.GetValue((component as ImageDescriptor).Image);
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the value change handler.</summary>
        ///
        /// <param name="component">
        ///   This is the component whose value changed.</param>
        /// <param name="e">
        ///   These are the event arguments.</param>
        ///-------------------------------------------------------------------
        [Description("Handles the ValueChanged event for the property descriptor.")]
        protected override void OnValueChanged(object component, EventArgs e)
        {
            // OnValueChanged is protected, so reflection is needed to raise the inner descriptor's
            // event for the Image.
            MethodInfo info = this.inner.GetType().GetMethod("OnValueChanged", BindingFlags.NonPublic | BindingFlags.Instance);
            if (component == null)
            {
                info.Invoke(this.inner, new object[] { null, e });
            }
            else
            {
                info.Invoke(this.inner, new object[] { (component as ImageDescriptor).Image, e });
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This removes the value changed handler.</summary>
        ///
        /// <param name="component">
        ///   This is the component to remove the handler from.</param>
        /// <param name="handler">
        ///   This is the handler to remove.</param>
        ///-------------------------------------------------------------------
        [Description("Adds a ValueChanged event handler for the component to monitor changes.")]
        public override void RemoveValueChanged(object component, EventHandler handler)
        {
            if (component == null)
            {
                this.inner.RemoveValueChanged(null, handler);
            }
            else
            {
                this.inner.RemoveValueChanged((component as ImageDescriptor).Image, handler);
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This resets the value of the given component.</summary>
        ///
        /// <param name="component">
        ///   This is the component to reset the value for.</param>
        ///-------------------------------------------------------------------
        [Description("Resets the value for the property descriptor on the given object.")]
        public override void ResetValue(object component)
        {
            if (component == null)
            {
                this.inner.ResetValue(null);
            }
            else
            {
                this.inner.ResetValue((component as ImageDescriptor).Image);
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This sets the value of the given component.</summary>
        ///
        /// <param name="component">
        ///   This is the component whose value is to be set.</param>
        /// <param name="value">
        ///   This is the value to set the given component to.</param>
        ///-------------------------------------------------------------------
        public override void SetValue(object component, object value)
        {
            if (component == null)
            {
                this.inner.SetValue(null, value);
            }
            else
            {
                this.inner.SetValue((component as ImageDescriptor).Image, value);
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This determines whether we should serialize the object's value.</summary>
        ///
        /// <param name="component">
        ///   This is the component to determine serialization for.</param>
        ///
        /// <returns>
        ///   This returns true if the value should be serialized, else false.</returns>
        ///-------------------------------------------------------------------
        [Description("Determines whether or not the object should serialize the value.")]
        public override bool ShouldSerializeValue(object component)
        {
            if (component == null)
            {
                return this.inner.ShouldSerializeValue(null);
            }
            else
            {
                return this.inner.ShouldSerializeValue((component as ImageDescriptor).Image);
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This converts the property descriptor to a string equivalent.</summary>
        ///
        /// <returns>
        ///   This returns the string equivalent for this.</returns>
        ///-------------------------------------------------------------------
        [Description("Converts the property descriptor to a string representing this object.")]
        public override string ToString()
        {
            return this.inner.ToString();
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This attribute array.</summary>
        ///-------------------------------------------------------------------
        [Description("The attribute array for the property descriptor.")]
        protected override Attribute[] AttributeArray
        {
            get
            {
                // AttributeArray is protected, so both accessors reach the inner descriptor's
                // storage through reflection rather than this wrapper's own.
                return this.inner.GetType().GetProperty("AttributeArray", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.inner, null) as Attribute[];
            }
            set
            {
                this.inner.GetType().GetProperty("AttributeArray", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this.inner, value, null);
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the attribute collection.</summary>
        ///-------------------------------------------------------------------
        [Description("The attribute collection for the property descriptor.")]
        public override AttributeCollection Attributes 
        { 
            get 
            {
                return this.inner.Attributes;
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the category string.</summary>
        ///-------------------------------------------------------------------
        [Description("The category for the property descriptor.")]
        public override string Category
        {
            get
            {
                return this.inner.Category;
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the component type.</summary>
        ///-------------------------------------------------------------------
        [Description("The component type for the property descriptor.")]
        public override Type ComponentType
        {
            get
            {
                return this.inner.ComponentType;
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the type converter object.</summary>
        ///-------------------------------------------------------------------
        [Description("The type converter for the property descriptor.")]
        public override TypeConverter Converter
        {
            get
            {
                return this.inner.Converter;
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the description string.</summary>
        ///-------------------------------------------------------------------
        [Description("The description for the property descriptor.")]
        public override string Description
        {
            get
            {
                return this.inner.Description;
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the design-time-only flag.</summary>
        ///-------------------------------------------------------------------
        [Description("The design-time-only flag for the property descriptor.")]
        public override bool DesignTimeOnly
        {
            get
            {
                return this.inner.DesignTimeOnly;
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the display name.</summary>
        ///-------------------------------------------------------------------
        [Description("The display name for the property descriptor.")]
        public override string DisplayName
        {
            get
            {
                return this.inner.DisplayName;
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the is-browsable flag.</summary>
        ///-------------------------------------------------------------------
        [Description("The is-browsable flag for the property descriptor.")]
        public override bool IsBrowsable
        {
            get
            {
                return this.inner.IsBrowsable;
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the is-localizable flag.</summary>
        ///-------------------------------------------------------------------
        [Description("The is-localizable flag for the property descriptor.")]
        public override bool IsLocalizable
        {
            get
            {
                return this.inner.IsLocalizable;
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the is-read-only flag.</summary>
        ///-------------------------------------------------------------------
        [Description("The is-read-only flag for the property descriptor.")]
        public override bool IsReadOnly
        {
            get
            {
                return this.inner.IsReadOnly;
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the name string.</summary>
        ///-------------------------------------------------------------------
        [Description("The name for the property descriptor.")]
        public override string Name
        {
            get
            {
                return this.inner.Name;
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the name hash code.</summary>
        ///-------------------------------------------------------------------
        [Description("The name hash code for the property descriptor.")]
        protected override int NameHashCode
        {
            get
            {
                // NameHashCode is protected, so it is read by reflection; the unboxing cast
                // expects an int.
                return (int)this.inner.GetType().GetProperty("NameHashCode", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.inner, null);
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the property type.</summary>
        ///-------------------------------------------------------------------
        [Description("The property type for the property descriptor.")]
        public override Type PropertyType
        {
            get
            {
                return this.inner.PropertyType;
            }
        }
    }

    ///-------------------------------------------------------------------
    /// <summary>
    ///   This is an image descriptor type editor.</summary>
    ///-------------------------------------------------------------------
    [Description("Image Descriptor Type Editor class.")]
    public class ImageDescriptorTypeEditor : UITypeEditor
    {
        ///-------------------------------------------------------------------
        /// <summary>
        ///   These are the image extender types.</summary>
        ///-------------------------------------------------------------------
        [Description("The image extender types.")]
        internal static Type[]      imageExtenders  = new Type[] { typeof(BitmapEditor), typeof(MetafileEditor) };

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This is the file dialog.</summary>
        ///-------------------------------------------------------------------
        [Description("The file dialog to use for opening image files.")]
        internal FileDialog         fileDialog;

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This creates the filter entry string given an image editor.</summary>
        ///
        /// <returns>
        ///   This returns the filter entry.</returns>
        ///-------------------------------------------------------------------
        [Description("Creates the filter entry for the given image editor.")]
        protected static string CreateFilterEntry(ImageEditor editor)
        {
            // ImageEditor keeps these members non-public, so the filter text is built through
            // reflection.
            MethodInfo getInfo = editor.GetType().GetMethod("GetFileDialogDescription", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            MethodInfo extensionsInfo = editor.GetType().GetMethod("GetExtensions", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            MethodInfo createInfo = typeof(ImageEditor).GetMethod("CreateExtensionsString", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
            string description = getInfo.Invoke(editor, null) as string;
            string[] extensions = extensionsInfo.Invoke(editor, null) as string[];
            string displayExtensions = createInfo.Invoke(null, new object[] { extensions, "," }) as string;
            string filterExtensions = createInfo.Invoke(null, new object[] { extensions, ";" }) as string;
            // Each entry has the form "description(ext list)|pattern list", with the list joined
            // by "," for display and by ";" for matching.
            return (description + "(" + displayExtensions + ")|" + filterExtensions);
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This edits a value given the context and value.</summary>
        ///
        /// <param name="context">
        ///   This is the context to edit the value in.</param>
        /// <param name="provider">
        ///   This is the service provider.</param>
        /// <param name="value">
        ///   This is the value to edit.</param>
        ///
        /// <returns>
        ///   This returns the edited value.</returns>
        ///-------------------------------------------------------------------
        [Description("Edits the given value for the given context with the given service provider.")]
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Child rows are collapsed first, as loading a new image changes the Image they show.
            if (context is GridItem && (context as GridItem).GridItems != null)
            {
                foreach (GridItem item in (context as GridItem).GridItems)
                {
                    item.Expanded = false;
                }
            }
            if (provider != null)
            {
                IWindowsFormsEditorService service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (service == null)
                {
                    return value;
                }
                // The dialog and its filter are built once and reused across edits by this editor
                // instance.
                if (this.fileDialog == null)
                {
                    this.fileDialog = new OpenFileDialog();
                    string filterEntry = CreateFilterEntry(new ImageEditor());
                    foreach (Type extenderType in imageExtenders)
                    {
                        ImageEditor editor = Activator.CreateInstance(extenderType) as ImageEditor;
                        Type thisType = this.GetType();
                        Type editorType = editor.GetType();
                        // editor is used before the null test; the test only excludes this exact
                        // type and types not derived from it.
                        if (thisType.Equals(editorType) == false && editor != null && thisType.IsInstanceOfType(editor) == true)
                        {
                            filterEntry = filterEntry + "|" + CreateFilterEntry(editor);
                        }
                    }
                    this.fileDialog.Filter = filterEntry;
                }
                // A cancelled dialog leaves the original value unchanged.
                if (this.fileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The new descriptor is built from the chosen file path.
                    value   = new ImageDescriptor(this.fileDialog.FileName);
                }
            }
            return value;
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This gets the editor style for the given context.</summary>
        ///
        /// <param name="context">
        ///   This is the context to return the style for.</param>
        ///
        /// <returns>
        ///   This returns the UI type editor edit style.</returns>
        ///-------------------------------------------------------------------
        [Description("Gets the editor style for the given context.")]
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This determines if the value can be painted or not.</summary>
        ///
        /// <param name="context">
        ///   This is the descriptor context.</param>
        ///
        /// <returns>
        ///   This returns true, if the value can be painted, else false.</returns>
        ///-------------------------------------------------------------------
        [Description("Determines if the value can be painted as an image.")]
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   This paints the value.</summary>
        ///
        /// <param name="e">
        ///   This is the events.</param>
        ///-------------------------------------------------------------------
        [Description("Paint the value as an image.")]
        public override void PaintValue(PaintValueEventArgs e)
        {
            if (e.Value is ImageDescriptor)
            {
                Rectangle r = e.Bounds;
                // Shrinking by one pixel keeps the right and bottom edges of the frame inside the
                // bounds, because DrawRectangle draws one pixel past the width and height.
                r.Width--;
                r.Height--;
                e.Graphics.DrawRectangle(SystemPens.WindowFrame, r);
                // The image is stretched to the whole cell and drawn over the frame.
                e.Graphics.DrawImage((e.Value as ImageDescriptor).Image, e.Bounds);
            }
        }

        ///-------------------------------------------------------------------
        /// <summary>
        ///   Initializes a new instance of the ImageDescriptorTypeEditor.</summary>
        ///-------------------------------------------------------------------
        public ImageDescriptorTypeEditor()
        {
        }
    }
}
