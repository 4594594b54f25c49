/*
 * Holds one page guide: a location as a MeasurementUnit, an outline color, and a flag that chooses
 * whether the guide is drawn at all times or only during interactive moves. Each setter compares
 * the new value with the current one and, when it differs, raises PropertyChanging, stores the
 * value and raises PropertyChanged; both events stay silent while Deserializing is true. Serialize
 * and Deserialize write and read the version, location, color and visibility flag in that fixed
 * order, and Clone builds a new guide from the three values.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Actions;
using IxdaLio.Utility;
using IxdaLio.ToolBox.Design;
using IxdaLio.ToolboxCore;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Guide object marks a location on a page.
	/// </summary>
    [TypeConverter(typeof(StaticNameObjectConverter))]
    [PropertyGridFriendlyTypeName("Guide")]
    public class Guide : ICloneable, IInlineSerialization
    {
        #region Public events...

        [Description("The PropertyChanged event, raised after any object property value has been changed.")]
        public event PropertyChangedEventHandler PropertyChanged;
        [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
        public event PropertyChangedEventHandler PropertyChanging;

        #endregion

        #region Private variables
        /// <summary>
        /// Read only by the two raise helpers and changed only through the Deserializing property.
        /// Deserialize assigns fields directly, so it raises no events whatever this flag holds.
        /// </summary>
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing;
        private bool alwaysVisible;
        private Color color;
        private MeasurementUnit location;
        #endregion

        #region Public constructors...

        public Guide()
        {
            // The parameterless guide starts at MeasurementUnit.Empty, with Color.Empty (the value
            // ResetColor restores), and is always visible.
            this.location = MeasurementUnit.Empty;
            this.color = Color.Empty;
            this.alwaysVisible = true;
        }

        public Guide(IMeasurementUnit location)
        {
            // Builds its own MeasurementUnit from the value and unit type, so any IMeasurementUnit
            // implementation is accepted; a null location throws NullReferenceException when its
            // members are read.
            this.location = new MeasurementUnit(location.Value, location.UnitType);
            this.color = Color.Empty;
            this.alwaysVisible = true;
        }

        /// <summary>
        /// Fields stay at their type defaults until Deserialize assigns them, so alwaysVisible is
        /// false here, unlike in the public constructors.
        /// </summary>
        [Description("Constructor.")]
        protected Guide(StructuredDeserializationArchive archive)
        {
        }

        public Guide(IMeasurementUnit location, bool alwaysVisible)
        {
            this.location = new MeasurementUnit(location.Value, location.UnitType);
            this.color = Color.Empty;
            this.alwaysVisible = alwaysVisible;
        }

        public Guide(IMeasurementUnit location, Color color)
        {
            this.location = new MeasurementUnit(location.Value, location.UnitType);
            this.color = color;
            this.alwaysVisible = true;
        }

        public Guide(IMeasurementUnit location, Color color, bool alwaysVisible)
        {
            this.location = new MeasurementUnit(location.Value, location.UnitType);
            this.color = color;
            this.alwaysVisible = alwaysVisible;
        }

        #endregion Public constructors...

        #region Members and property accessors handling clone operations...

        /// <summary>
        /// Goes through the public constructor, so the copy gets a fresh MeasurementUnit, no event
        /// subscribers and Deserializing set to false.
        /// </summary>
        public virtual object Clone()
        {
            Guide copy = new Guide(location, color, alwaysVisible);

            return copy;
        }

        #endregion Members and property accessors handling clone operations...

        #region Members and property accessors handling serialization/deserialization operations...

        [Description("Deserializes the object using the given archive.")]
        public virtual void Deserialize(IxdaLio.Serialization.StructuredDeserializationArchive archive)
        {
            // Reads in the order Serialize writes: version, location, color, visibility flag. The
            // fields are set directly, so no property events are raised.
            archive.ReadVersion(1, 0, 0, 0);
            location = DomSerializationHelper.ReadMeasurementUnit(archive);
            color = archive.ReadColor();
            alwaysVisible = archive.ReadBoolean();
        }

        [Description("Serializes the object using the given archive.")]
        public virtual void Serialize(IxdaLio.Serialization.StructuredSerializationArchive archive)
        {
            archive.WriteVersion(1, 0, 0, 0);
            DomSerializationHelper.WriteMeasurementUnit(archive, location);
            archive.Write(color);
            archive.Write(alwaysVisible);
        }

        #endregion Members and property accessors handling serialization/deserialization operations...

        #region Public properties...

        /// <summary>
        /// Goes through the Color setter, so change events fire unless the color was already empty.
        /// </summary>
        public virtual void ResetColor()
        {
            Color = Color.Empty;
        }

        [Description("Guide visibility flag. Set it to 'True' to ensure that guide is visible at all times when page is rendered; set it to 'false' to render it only during interactive move operations.")]
        [Recordable(true)]
        public bool AlwaysVisible
        {
            get { return alwaysVisible; }
            set
            {
                if (alwaysVisible != value)
                {
                    RaisePropertyChangingEvent("AlwaysVisible");

                    alwaysVisible = value;

                    RaisePropertyChangedEvent("AlwaysVisible");
                }
            }
        }

        [Description("Guide outline color.")]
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
        [Description("Guide location on a page.")]
        [Recordable(true)]
        public MeasurementUnit Location
        {
            get { return location; }
            set
            {
                // Compared with the != operator of MeasurementUnit; a location equal to the
                // current one raises no events.
                if (location != value)
                {
                    RaisePropertyChangingEvent("Location");

                    location = value;

                    RaisePropertyChangedEvent("Location");
                }
            }
        }

        #endregion Public properties...

        #region Private/protected methods...

        private void RaisePropertyChangedEvent(string propertyName)
        {
            // Does nothing while deserializing or when there are no subscribers; the arguments
            // carry only the property name.
            if (!Deserializing && PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, args);
            }
        }

        private void RaisePropertyChangingEvent(string propertyName)
        {
            if (!Deserializing && PropertyChanging != null)
            {
                // The changing event also uses PropertyChangedEventArgs, because it is declared
                // with PropertyChangedEventHandler.
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                PropertyChanging(this, args);
            }
        }
        #endregion
    }
}
