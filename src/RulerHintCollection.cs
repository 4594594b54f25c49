using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// The hints shown on a ruler.
    /// </summary>
    public sealed class RulerHintCollection : ExtendedCollectionBase, ICloneable, IInlineSerialization
    {
        #region Public constructors...

        /// <summary>Creates an empty collection.</summary>
        public RulerHintCollection() : base(true)
        {
        }

        /// <summary>Constructor.</summary>
        [Description("Constructor.")]
        private RulerHintCollection(StructuredDeserializationArchive archive)
            : base(archive)
        {
            RaiseRefreshOnItemPropertyChanged = true;
        }

        #endregion Public constructors...

        #region Public methods and properties...

        /// <summary>Adds a hint.</summary>
        public int Add(RulerHint hint)
        {
            return List.Add(hint);
        }

        /// <summary>Creates a copy of the collection with copies of its hints.</summary>
        public object Clone()
        {
            RulerHintCollection copy = new RulerHintCollection();
            foreach (RulerHint hint in this)
            {
                copy.Add((RulerHint)hint.Clone());
            }
            return copy;
        }

        /// <summary>Gets whether the collection holds the hint.</summary>
        public bool Contains(RulerHint hint)
        {
            return List.Contains(hint);
        }

        /// <summary>Copies the hints into an array.</summary>
        public void CopyTo(RulerHint[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary>Gets the index of the hint.</summary>
        public int IndexOf(RulerHint hint)
        {
            return List.IndexOf(hint);
        }

        /// <summary>Inserts a hint at the index.</summary>
        public void Insert(int index, RulerHint hint)
        {
            List.Insert(index, hint);
        }

        /// <summary>Removes the hint if the collection holds it.</summary>
        public void Remove(RulerHint hint)
        {
            if (Contains(hint))
                List.Remove(hint);
        }

        /// <summary>Only ruler hints may be added.</summary>
        protected override void OnValidate(object value)
        {
            base.OnValidate(value);

            if (!(value is RulerHint))
                throw new Exception("This collection only handles items of RulerHint type");
        }

        /// <summary>Gets or sets the hint at the index.</summary>
        public new RulerHint this[int index]
        {
            get { return List[index] as RulerHint; }
            set { List[index] = value; }
        }

        #endregion Public methods and properties...
    }
}
