/*
 * Keeps an ordered list of Guide objects, plus a SortedList that maps locations to guides so that
 * guides can be looked up by exact or nearby location. The base list holds the order. Collection
 * change notifications keep the map in step, and Deserialize rebuilds the map after loading
 * because the handlers skip that upkeep while deserializing. When two guides share a location, the
 * map keeps the last one written, and removing a guide deletes its key only if the key still
 * points to that guide. Only Guide items are accepted.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;
using IxdaLio.DrariRix.Actions;
using IxdaLio.ToolboxCore;
using IxdaLio.DrariRix;

using MeasurementUnit = IxdaLio.DrariRix.Measurement.MeasurementUnit;
namespace IxdaLio.DrariRix
{
	/// <summary>
	/// GuideCollection encapsulates collection of guides, indexed by their locations.
	/// </summary>
	public sealed class GuideCollection : ExtendedCollectionBase, ICloneable, IInlineSerialization
	{
        #region Private variables
        /// <summary>
        /// Location-to-guide index; its sorted keys let GetClosest run a binary search.
        /// </summary>
        private SortedList locations;
        #endregion

        #region Public constructors...

		public GuideCollection() : base(true)
		{
            locations = new SortedList();
		}

		[Description("Constructor.")]
		private GuideCollection(IxdaLio.Serialization.StructuredDeserializationArchive archive)
			: base(archive)
		{
            locations = new SortedList();
            RaiseRefreshOnItemPropertyChanged = true;
		}

		#endregion Public constructors...

		#region Public methods and properties...

        public int Add(Guide guide)
        {
            return List.Add(guide);
        }

        /// <summary>
        /// Deep copy: each guide is cloned and added, and each add fills the new collection's map
        /// through OnCollectionChanged.
        /// </summary>
        public object Clone()
        {
            GuideCollection copy = new GuideCollection();

            foreach (Guide guide in this)
            {
                Guide guideCopy = (Guide)guide.Clone();
                copy.Add(guideCopy);
            }

            return copy;
        }

        public bool Contains(Guide guide)
        {
            return List.Contains(guide);
        }

        /// <summary>
        /// Checks only the map keys, so this is true when any guide is indexed at exactly this
        /// location.
        /// </summary>
        public bool Contains(MeasurementUnit location)
        {
            return locations.ContainsKey(location);
        }

        public void CopyTo(Guide[] array, int index)
        {
            List.CopyTo(array, index);
        }

        [Description("Deserializes the object using the given archive.")]
        public override void Deserialize(IxdaLio.Serialization.StructuredDeserializationArchive archive)
        {
            base.Deserialize(archive);

            // The change handlers skip map upkeep while deserializing, so the map is rebuilt here
            // from InnerList, with later guides winning on shared locations.
            locations.Clear();

            foreach (Guide guide in InnerList)
                locations[guide.Location] = guide;
        }
		
        public override void Dispose()
		{
			try
			{
				if (!Disposed)
				{
                    locations = null;
				}
			}
			finally
			{
				base.Dispose();
			}
		}

        /// <summary>
        /// Returns the guide at the first indexed location not below the given one, or the last
        /// guide when the location lies past all of them. With keys 10, 20, 30: a location of 25
        /// gives ~2, so index 2 and the guide at 30; a location of 35 gives index 3, equal to
        /// Count, so it falls back to 30; a location of 5 gives the guide at 10.
        /// </summary>
        public Guide GetClosest(MeasurementUnit location)
        {
            if (locations.Count == 0)
                return null;

            int index = new ArrayList(locations.Keys).BinarySearch(location);
            if (index < 0)
                index = ~index;

            if (index == locations.Count)
                index--;

            return locations.GetByIndex(index) as Guide;
        }
        
        public int IndexOf(Guide guide)
        {
            return List.IndexOf(guide);
        }

        /// <summary>
        /// Maps the location to its indexed guide, then to that guide's list position; returns -1
        /// when no guide is indexed there.
        /// </summary>
        public int IndexOf(MeasurementUnit location)
        {
            if (!locations.ContainsKey(location))
                return -1;

            return IndexOf(locations[location] as Guide);
        }

        public void Insert(int index, Guide guide)
        {
            List.Insert(index, guide);
        }

        protected override void OnCollectionChanged(CollectionChangeEventArgs e)
        {
            if (!Deserializing)
            {
                Guide guide = e.Element as Guide;
                switch (e.Action)
                {
                    case CollectionChangeAction.Add:
                        // Add overwrites any guide already indexed at the same location.
                        locations[guide.Location] = guide;
                        break;
                    case CollectionChangeAction.Remove:
                        // Removes the key only if it still maps to this guide, so another guide at
                        // the same location keeps its entry.
                        if (locations[guide.Location] == guide)
                            locations.Remove(guide.Location);
                        break;
                    case CollectionChangeAction.Refresh:
                        // A Refresh without an element rebuilds the whole map from InnerList; a
                        // Refresh with one guide re-indexes that guide under its current location.
                        if (guide == null)
                        {
                            locations.Clear();
                            foreach (Guide existingGuide in InnerList)
                                locations[existingGuide.Location] = existingGuide;
                        }
                        else
                            locations[guide.Location] = guide;
                        break;
                }
            }

            base.OnCollectionChanged(e);
        }

        protected override void OnCollectionChanging(CollectionChangeEventArgs e)
        {
            if (!Deserializing)
            {
                Guide guide = e.Element as Guide;
                // Before a single-guide Refresh, drops that guide's current key so that
                // OnCollectionChanged can add it back under its location afterwards without
                // leaving a stale key.
                if (e.Action == CollectionChangeAction.Refresh && guide != null && locations[guide.Location] == guide)
                    locations.Remove(guide.Location);
            }

            base.OnCollectionChanging(e);
        }

        protected override void OnValidate(object value)
		{
			base.OnValidate(value);

			// Rejects null and any item that is not a Guide with a plain Exception, after the base
			// checks have run.
			if (!(value is Guide))
				throw new Exception("This collection only handles items of Guide type");
		}

        public void Remove(Guide guide)
        {
            // Removing a guide that is not in the list is silently ignored.
            if (Contains(guide))
                List.Remove(guide);
        }

        public Guide this[MeasurementUnit location]
        {
            get
            {
                if (locations.ContainsKey(location))
                    return locations[location] as Guide;
                return null;
            }
        }

		public new Guide this[int index]
		{
            get { return List[index] as Guide; }
            set { List[index] = value; }
		}

		#endregion Public methods and properties...
	}
}
