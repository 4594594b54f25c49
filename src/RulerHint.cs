using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using IxdaLio.Serialization;
using IxdaLio.ToolBox.Design;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// A mark drawn across a ruler at a location, such as the position of the pointer or of a selected element.
    /// </summary>
    [TypeConverter(typeof(StaticNameObjectConverter))]
    [PropertyGridFriendlyTypeName("Ruler hint")]
    public class RulerHint : ICloneable, IInlineSerialization
    {
        #region Public events...

        /// <summary>The PropertyChanged event, raised after any object property value has been changed.</summary>
        [Description("The PropertyChanged event, raised after any object property value has been changed.")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The PropertyChanging event, raised when any object property value is about to be changed.</summary>
        [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
        public event PropertyChangedEventHandler PropertyChanging;

        #endregion

        #region Private variables
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing;
        private Color color;
        private MeasurementUnit location;
        #endregion

        #region Public constructors...

        /// <summary>Creates a hint at location zero with no color of its own.</summary>
        public RulerHint()
        {
            this.location = MeasurementUnit.Empty;
            // Color.Empty means no explicit color: the ruler's hint outline color is used.
            this.color = Color.Empty;
        }

        /// <summary>Creates a hint at the given location with no color of its own.</summary>
        public RulerHint(IMeasurementUnit location)
        {
            this.location = new MeasurementUnit(location.Value, location.UnitType);
            this.color = Color.Empty;
        }

        /// <summary>Creates a hint at the given location with the given color.</summary>
        public RulerHint(IMeasurementUnit location, Color color)
        {
            this.location = new MeasurementUnit(location.Value, location.UnitType);
            this.color = color;
        }

        /// <summary>Constructor.</summary>
        [Description("Constructor.")]
        protected RulerHint(StructuredDeserializationArchive archive)
        {
        }

        #endregion Public constructors...

        #region Public methods...

        /// <summary>Creates a copy of the hint, without event handlers.</summary>
        public virtual object Clone()
        {
            return new RulerHint(location, color);
        }

        /// <summary>Deserializes the object using the given archive.</summary>
        [Description("Deserializes the object using the given archive.")]
        public virtual void Deserialize(StructuredDeserializationArchive archive)
        {
            archive.ReadVersion(1, 0, 0, 0);
            location = DomSerializationHelper.ReadMeasurementUnit(archive);
            color = archive.ReadColor();
        }

        /// <summary>Serializes the object using the given archive.</summary>
        [Description("Serializes the object using the given archive.")]
        public virtual void Serialize(StructuredSerializationArchive archive)
        {
            archive.WriteVersion(1, 0, 0, 0);
            DomSerializationHelper.WriteMeasurementUnit(archive, location);
            archive.Write(color);
        }

        /// <summary>Returns the hint to the ruler's hint outline color.</summary>
        public virtual void ResetColor()
        {
            Color = Color.Empty;
        }

        #endregion

        #region Public properties...

        /// <summary>Gets or sets the color of the hint; Color.Empty uses the ruler's hint outline color.</summary>
        [Description("Ruler hint color.")]
        [Recordable(true)]
        [Editor(typeof(ExtendedColorEditor), typeof(UITypeEditor))]
        public Color Color
        {
            get { return color; }
            set
            {
                if (color != value)
                {
                    RaisePropertyChangingEvent("Color");
                    color = value;
                    RaisePropertyChangedEvent("Color");
                }
            }
        }

        /// <summary>The deserializing flag for the object.</summary>
        [Description("The deserializing flag for the object.")]
        [Browsable(false)]
        public bool Deserializing
        {
            get { return deserializing; }
            set { deserializing = value; }
        }

        /// <summary>Gets or sets the location of the hint along the ruler, in page units.</summary>
        [Description("Ruler hint location on a page.")]
        [Recordable(true)]
        public MeasurementUnit Location
        {
            get { return location; }
            set
            {
                if (location != value)
                {
                    RaisePropertyChangingEvent("Location");
                    location = value;
                    RaisePropertyChangedEvent("Location");
                }
            }
        }

        #endregion Public properties...

        #region Private methods...

        private void RaisePropertyChangedEvent(string propertyName)
        {
            if (!Deserializing && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void RaisePropertyChangingEvent(string propertyName)
        {
            if (!Deserializing && PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
