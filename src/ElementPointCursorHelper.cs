using System.ComponentModel;
using System.Windows.Forms;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Element Point Cursor Helper.
    /// </summary>
    [Description("Element Point Cursor Helper class.")]
    public class ElementPointCursorHelper
    {
        /// <summary>
        /// The cursor names for the cursors.
        /// </summary>
        [Description("The cursor names for the cursors.")]
        private static string[] cursorNames;

        /// <summary>
        /// The state cursors.
        /// </summary>
        [Description("The array of cursors pre-loaded for the class.")]
        private static Cursor[,] cursors;

        /// <summary>The move cursor index.</summary> 
        [Description("The move cursor index.")]
        public const int MoveCursorIndex = 0;

        /// <summary>The rotate cursor index.</summary>
        [Description("The rotate cursor index.")]
        public const int RotateCursorIndex = 1;
        
        /// <summary>The size NESW cursor index.</summary>
        [Description("The size NESW cursor index.")]
        public const int SizeNESWCursorIndex = 4;

        /// <summary>The size NS cursor index.</summary>
        [Description("The size NS cursor index.")]
        public const int SizeNSCursorIndex = 2;

        /// <summary>The size NWSE cursor index.</summary>
        [Description("The size NWSE cursor index.")]
        public const int SizeNWSECursorIndex = 5;

        /// <summary>The size WE cursor index.</summary>
        [Description("The size WE cursor index.")]
        public const int SizeWECursorIndex = 3;

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        static ElementPointCursorHelper()
        {
            // Rows are cursor kinds indexed by the *CursorIndex constants (0..5); columns are
            // variants: 0 normal, 1 hover, 2 copy. Any index outside 0..5 other than -1 throws
            // IndexOutOfRangeException in the getters.
            cursors = new Cursor[6, 3];
            // Cursor is a reference type so the array already starts null; null in a slot means
            // "not loaded yet" and triggers a lazy load on first request.
            for (int i = 0; i < 6; i++)
            {
                cursors[i, 0] = null;
                cursors[i, 1] = null;
                cursors[i, 2] = null;
            }

            // Order must match the *CursorIndex constants, not their declaration order: index 4 is
            // SizeNESW and 5 is SizeNWSE, so reordering this list silently swaps resource names.
            cursorNames = new string[] {
  "Move",
  "Rotate",
  "SizeNS",
  "SizeWE",
  "SizeNESW",
  "SizeNWSE" };
        }

        /// <summary>
        /// Constructor.
        /// </summary>
		private ElementPointCursorHelper()
        {
			// no-op
		}
		
        /// <summary>
        /// Gets the "copy" cursor for the given cursor index.
        /// </summary>
        /// <param name="index">cursor index</param>
        /// <returns>the "copy" cursor for the given cursor index</returns>
        [Description("Gets a \"copy\" cursor for the given cursor index.")]
        public static Cursor GetCopyCursor(int index)
        {
            // -1 means "no applicable cursor"; it returns the stock No cursor and never touches
            // the cache.
            if (index == -1)
            {
                return Cursors.No;
            }

            // The lock makes check-then-create atomic so concurrent callers share one loaded
            // Cursor per slot rather than each creating one.
            lock (cursors)
            {
                if (cursors[index, 2] == null)
                {
                    // Loads an embedded resource named relative to this type's namespace, for
                    // example index 0 gives "...Cursors.Move_Copy.cur". A missing resource makes
                    // the Cursor constructor throw and leaves the slot null, so the next call
                    // retries.
                    cursors[index, 2] = new Cursor(
                      typeof(ElementPointCursorHelper),
                      "Object_Model.Element.Point.Cursors." +
                      cursorNames[index] + "_Copy.cur");
                }

                // The same cached instance is returned to every caller, so callers must not
                // dispose it.
                return cursors[index, 2];
            }
        }

        /// <summary>
        /// Gets the "hover" cursor for the given cursor index.
        /// </summary>
        /// <param name="index">cursor index</param>
        /// <returns>the "hover" cursor for the given cursor index</returns>
        [Description("Gets a \"hover\" cursor for the given cursor index.")]
        public static Cursor GetHoverCursor(int index)
        {
            // Same -1 convention as GetCopyCursor.
            if (index == -1)
            {
                return Cursors.No;
            }

            lock (cursors)
            {
                if (cursors[index, 1] == null)
                {
                    // The resource name gets the "_Hover.cur" suffix, e.g. "SizeNS_Hover.cur" for
                    // index 2.
                    cursors[index, 1] = new Cursor(
                      typeof(ElementPointCursorHelper),
                      "Object_Model.Element.Point.Cursors." +
                      cursorNames[index] + "_Hover.cur");
                }

                return cursors[index, 1];
            }
        }

        /// <summary>
        /// Gets the "normal" cursor for the given cursor index.
        /// </summary>
        /// <param name="index">cursor index</param>
        /// <returns>the "normal" cursor for the given cursor index</returns>
        [Description("Gets a \"normal\" cursor for the given cursor index.")]
        public static Cursor GetNormalCursor(int index)
        {
            // Same -1 convention as GetCopyCursor.
            if (index == -1)
            {
                return Cursors.No;
            }

            lock (cursors)
            {
                if (cursors[index, 0] == null)
                {
                    // The normal variant has no suffix, e.g. "Rotate.cur" for index 1.
                    cursors[index, 0] = new Cursor(
                      typeof(ElementPointCursorHelper),
                      "Object_Model.Element.Point.Cursors." +
                      cursorNames[index] + ".cur");
                }

                return cursors[index, 0];
            }
        }
        
        /// <summary>
        /// Gets the Move cursor for the element points.
        /// </summary>
        [Description("The Move cursor for the element points.")]
        public static Cursor Move
        {
            get
            {
                return GetNormalCursor(MoveCursorIndex);
            }
        }

        /// <summary>
        /// Gets the Move+Copy cursor for the element points.
        /// </summary>
        [Description("The Move+Copy cursor for the element points.")]
        public static Cursor MoveCopy
        {
            get
            {
                return GetCopyCursor(MoveCursorIndex);
            }
        }

        /// <summary>
        /// Gets the Move hover cursor for the element points.
        /// </summary>
        [Description("The Move hover cursor for the element points.")]
        public static Cursor MoveHover
        {
            get
            {
                return GetHoverCursor(MoveCursorIndex);
            }
        }

        /// <summary>
        /// Gets the Rotate cursor for the element points.
        /// </summary>
        [Description("The Rotate cursor for the element points.")]
        public static Cursor Rotate
        {
            get
            {
                return GetNormalCursor(RotateCursorIndex);
            }
        }

        /// <summary>
        /// Gets the Rotate+Copy cursor for the element points.
        /// </summary>
        [Description("The Rotate+Copy cursor for the element points.")]
        public static Cursor RotateCopy
        {
            get
            {
                return GetCopyCursor(RotateCursorIndex);
            }
        }

        /// <summary>
        /// Gets the Rotate hover cursor for the element points.
        /// </summary>
        [Description("The Rotate hover cursor for the element points.")]
        public static Cursor RotateHover
        {
            get
            {
                return GetHoverCursor(RotateCursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeNESW cursor for the element points.
        /// </summary>
        [Description("The SizeNESW cursor for the element points.")]
        public static Cursor SizeNESW
        {
            get
            {
                return GetNormalCursor(SizeNESWCursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeNESW+Copy cursor for the element points.
        /// </summary>
        [Description("The SizeNESW+Copy cursor for the element points.")]
        public static Cursor SizeNESWCopy
        {
            get
            {
                return GetCopyCursor(SizeNESWCursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeNESW hover cursor for the element points.
        /// </summary>
        [Description("The SizeNESW hover cursor for the element points.")]
        public static Cursor SizeNESWHover
        {
            get
            {
                return GetHoverCursor(SizeNESWCursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeNS cursor for the element points.
        /// </summary>
        [Description("The SizeNS cursor for the element points.")]
        public static Cursor SizeNS
        {
            get
            {
                return GetNormalCursor(SizeNSCursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeNS+Copy cursor for the element points.
        /// </summary>
        [Description("The SizeNS+Copy cursor for the element points.")]
        public static Cursor SizeNSCopy
        {
            get
            {
                return GetCopyCursor(SizeNSCursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeNS hover cursor for the element points.
        /// </summary>
        [Description("The SizeNS hover cursor for the element points.")]
        public static Cursor SizeNSHover
        {
            get
            {
                return GetHoverCursor(SizeNSCursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeNWSE cursor for the element points.
        /// </summary>
        [Description("The SizeNWSE cursor for the element points.")]
        public static Cursor SizeNWSE
        {
            get
            {
                return GetNormalCursor(SizeNWSECursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeNWSE+Copy cursor for the element points.
        /// </summary>
        [Description("The SizeNWSE+Copy cursor for the element points.")]
        public static Cursor SizeNWSECopy
        {
            get
            {
                return GetCopyCursor(SizeNWSECursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeNWSE hover cursor for the element points.
        /// </summary>
        [Description("The SizeNWSE hover cursor for the element points.")]
        public static Cursor SizeNWSEHover
        {
            get
            {
                return GetHoverCursor(SizeNWSECursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeWE cursor for the element points.
        /// </summary>
        [Description("The SizeWE cursor for the element points.")]
        public static Cursor SizeWE
        {
            get
            {
                return GetNormalCursor(SizeWECursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeWE+Copy cursor for the element points.
        /// </summary>
        [Description("The SizeWE+Copy cursor for the element points.")]
        public static Cursor SizeWECopy
        {
            get
            {
                return GetCopyCursor(SizeWECursorIndex);
            }
        }

        /// <summary>
        /// Gets the SizeWE hover cursor for the element points.
        /// </summary>
        [Description("The SizeWE hover cursor for the element points.")]
        public static Cursor SizeWEHover
        {
            get
            {
                return GetHoverCursor(SizeWECursorIndex);
            }
        }
    }
}
