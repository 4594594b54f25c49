using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Type converter of <see cref="ElementPolyspline.SelectedSegmentIndex"/>: offers -1 (no
	/// selected segment) and the index of every segment of the polyspline.
	/// </summary>
	[Description("Selected Polyspline Segment Index Converter class.")]
	public class SelectedPolysplineSegmentIndexConverter : IndexWithNoneConverter
	{
		/// <summary>
		/// Gets the segments of the polyspline being edited.
		/// </summary>
		protected override IList GetItems(ITypeDescriptorContext context)
		{
			ElementPolyspline polyspline = context == null ? null : context.Instance as ElementPolyspline;
			return polyspline == null ? null : polyspline.InternalPolyspline.Elements;
		}
	}
}
