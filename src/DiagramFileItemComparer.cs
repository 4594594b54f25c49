using System;
using System.Windows.Forms;
using System.IO;
using IxdaLio.ToolboxCore;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Defines a thumbnail item comparer for diagram file items.
    /// </summary>
    public class DiagramFileItemComparer : ThumbnailItemComparerBase
    {
        /// <summary>
        /// Compares the two given thumbnail list view items.
        /// </summary>
        protected override int CompareItems(ThumbnailListViewItem itemA, ThumbnailListViewItem itemB)
        {
            switch(this.SortType)
            {
            case FileSortType.Name:
            {
                // Names compare without path and ignore case.
                string a = Path.GetFileName(((DiagramFileItemBase)itemA).Filename);
                string b = Path.GetFileName(((DiagramFileItemBase)itemB).Filename);
                if (this.SortOrder == SortOrder.Ascending)
                    return string.Compare(a, b, true);
                else
                    return string.Compare(b, a, true);
            }
            
            case FileSortType.Date:
            {
                FileInfo infoA = new FileInfo(((DiagramFileItemBase)itemA).Filename);
                FileInfo infoB = new FileInfo(((DiagramFileItemBase)itemB).Filename);
                if (this.SortOrder == SortOrder.Ascending)
                    return DateTime.Compare(infoA.LastWriteTime, infoB.LastWriteTime);
                else
                    return DateTime.Compare(infoB.LastWriteTime, infoA.LastWriteTime);
            }

            case FileSortType.Size:
            {
                FileInfo infoA = new FileInfo(((DiagramFileItemBase)itemA).Filename);
                FileInfo infoB = new FileInfo(((DiagramFileItemBase)itemB).Filename);
                if (this.SortOrder == SortOrder.Ascending)
                    return (int)(infoA.Length - infoB.Length);
                else
                    return (int)(infoB.Length - infoA.Length);
            }
            }

            // Reached only for a sort type with no case above.
            throw new Exception("Missing sort type");
        }

        /// <summary>
        /// The sort order for the comparer.
        /// </summary>
        public SortOrder SortOrder { get { return this.sortOrder; } set { this.sortOrder = value; } }

        /// <summary>
        /// The sort order for the comparer.
        /// </summary>
        private SortOrder sortOrder = SortOrder.Ascending;
        
        /// <summary>
        /// The file sort type for the comparer.
        /// </summary>
        public FileSortType SortType { get { return this.sortType; } set { this.sortType = value; } }

        /// <summary>
        /// The file sort type for the comparer.
        /// </summary>
        private FileSortType sortType;
    }
}
