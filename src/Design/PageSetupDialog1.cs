/*
 * A Windows Forms dialog that edits a page's display size and orientation on a private copy of its
 * PageSize, and writes that copy back to the page only in ApplyChanges. Construction copies the
 * page's size and shadow offset, builds the controls, then fills the size list. The Load event
 * then pushes the copy's values into the controls. The size list and orientation handlers change
 * the copy and reload the controls under the loading flag, and enable Apply if the caller allowed
 * it. OK keeps the dialog open when applying fails. The class also holds four tables of predefined
 * drawing scales with display names, plus helpers that look a scale up in them.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Summary description for PageSetupDialog.
	/// </summary>
	public class PageSetupDialog1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Groups of predefined scales. Enum.GetValues returns them sorted by these numbers, so
        /// that is the order IsPredefinedScale searches them in.
        /// </summary>
        private enum PredefinedPageScaleGroup
        {
            Architectural = 0,
            Metric = 1,
            CivilEngineering = 2,
            MechanicalEngineering = 3
        };

        /// <summary>
        /// Paper length in inches against one foot of drawing. Entry i belongs with entry i of
        /// ArchitecturalPredefinedScaleNames; for example, 0.09375 in is the 3/32 in label.
        /// </summary>
        Scale[] ArchitecturalPredefinedScale;
        /// <summary>
        /// Labels for ArchitecturalPredefinedScale, in the same order and with the same count of
        /// ten.
        /// </summary>
        string[] ArchitecturalPredefinedScaleNames;

        /// <summary>
        /// Millimetre scales. The first eleven map 1 mm to a larger length, and the last three map
        /// a larger length to 1 mm.
        /// </summary>
        Scale[] MetricPredefinedScale;
        /// <summary>
        /// Labels for MetricPredefinedScale, index-aligned, with fourteen entries in each array.
        /// </summary>
        string[] MetricPredefinedScaleNames;

        /// <summary>
        /// Each entry maps one inch to a whole number of feet, in steps of 10.
        /// </summary>
        Scale[] CivilEngineeringPredefinedScale;  //1"=10' to 1"=100'
        /// <summary>
        /// Labels for CivilEngineeringPredefinedScale, in the same order.
        /// </summary>
        string[] CivilEngineeringPredefinedScaleNames;  //1"=10' to 1"=100'

        /// <summary>
        /// Unitless ratios built from two plain numbers; for example, 0.03125 is the 1/32 entry and
        /// 0.0625 is 1/16.
        /// </summary>
        Scale[] MechanicalEngineeringPredefinedScale;  //1/32=1 to 10 = 1
        /// <summary>
        /// Labels for MechanicalEngineeringPredefinedScale, index-aligned.
        /// </summary>
        string[] MechanicalEngineeringPredefinedScaleNames;  //1/32=1 to 10 = 1

		
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Set by buttonOk_Click when ApplyChanges reports a failure, and consumed by OnClosing,
		/// which cancels that one close and clears the flag.
		/// </summary>
		private bool cancelClose = false;
        /// <summary>
        /// Starts disabled in InitializeComponent. Edit handlers enable it when isApplyEnabled is
        /// true, and ApplyChanges disables it again after writing to the page.
        /// </summary>
        private Button buttonApply;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The page being edited. When it is null, ApplyChanges and LoadPageData do nothing.
        /// </summary>
        private Page page;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label13;
        /// <summary>
        /// The page's shadow offset, copied in Initialize into a new Size2D rather than held by
        /// reference.
        /// </summary>
        private Size2D shadowOffset = Size2D.Empty;
        /// <summary>
        /// When false, edits never enable the Apply button, but OK still applies the changes.
        /// </summary>
        private bool isApplyEnabled = true;
        /// <summary>
        /// True while code fills the controls. Handlers check it so that programmatic changes are
        /// not counted as user edits.
        /// </summary>
        private bool loading;
        private RadioButton radioButtonOrientationLandscape;
        private RadioButton radioButtonOrientationPortrait;
        private ComboBox comboBoxDisplaySize;
        /// <summary>
        /// Working clone of page.PageSize that every edit changes. It reaches the page only as a
        /// fresh clone in ApplyChanges, so closing with Cancel discards edits made since the last
        /// Apply.
        /// </summary>
        private PageSize pageSize;

        /// <summary>
        /// Builds only the scale tables and never calls Initialize, so no controls are created and
        /// page stays null.
        /// </summary>
        private PageSetupDialog1()
		{
            ArchitecturalPredefinedScaleNames = new string[]{
					"3/32'' = 1'0''",
					"1/8'' = 1'0''",
					"3/16'' = 1'0''",
					"1/4'' = 1'0''",
					"3/8'' = 1'0''",
					"1/2'' = 1'0''",
					"3/4'' = 1'0''",
					"1'' = 1'0''",
					"1 1/2'' = 1'0''",
					"3'' = 1'0''"
				};

            ArchitecturalPredefinedScale = new Scale[]{
					new Scale(new MeasurementUnit(0.09375, MeasurementUnitType.Inch),  new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.125, MeasurementUnitType.Inch),    new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.1875, MeasurementUnitType.Inch),   new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.25, MeasurementUnitType.Inch),     new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.375, MeasurementUnitType.Inch),    new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.5, MeasurementUnitType.Inch),      new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.75, MeasurementUnitType.Inch),     new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),        new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1.5, MeasurementUnitType.Inch),      new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(3, MeasurementUnitType.Inch),        new MeasurementUnit(1, MeasurementUnitType.Foot))
				};

            MetricPredefinedScaleNames = new string[]{
					"1mm = 1000mm",
					"1mm = 500mm",
					"1mm = 200mm",
					"1mm = 100mm",
					"1mm = 50mm",
					"1mm = 25mm",
					"1mm = 20mm",
					"1mm = 10mm",
					"1mm = 5mm",
					"1mm = 2.5mm",
					"1mm = 2mm",
					"10mm = 1mm",
					"20mm = 1mm",
					"50mm = 1mm"
				};

            MetricPredefinedScale = new Scale[]{
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(1000, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(500, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(200, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(100, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(50, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(25, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(20, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(10, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(5, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(2.5, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(2, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(10, MeasurementUnitType.Millimeter),  new MeasurementUnit(1, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(20, MeasurementUnitType.Millimeter),  new MeasurementUnit(1, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(50, MeasurementUnitType.Millimeter),  new MeasurementUnit(1, MeasurementUnitType.Millimeter))
				};

            CivilEngineeringPredefinedScaleNames = new string[]{ 
					"1'' = 10' 0''",
					"1'' = 20' 0''",
					"1'' = 30' 0''",
					"1'' = 40' 0''",
					"1'' = 50' 0''",
					"1'' = 60' 0''",
					"1'' = 70' 0''",
					"1'' = 80' 0''",
					"1'' = 90' 0''",
					"1'' = 100' 0''"
				};
			
            CivilEngineeringPredefinedScale = new Scale[]{ 
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(10, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(20, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(30, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(40, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(50, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(60, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(70, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(80, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(90, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(100, MeasurementUnitType.Foot))
				};
						
            MechanicalEngineeringPredefinedScaleNames = new string[]{ 
					"1/32 = 1",
					"1/16 = 1",
					"1/8 = 1",
					"1/4 = 1",
					"1/2 = 1",
					"2 = 1",
					"4 = 1",
					"6 = 1",
					"8 = 1",
					"10 = 1"
			};
			
            MechanicalEngineeringPredefinedScale = new Scale[]{ 
					new Scale(0.03125, 1),
					new Scale(0.0625, 1),
					new Scale(0.125, 1),
					new Scale(0.25, 1),
					new Scale(0.5, 1),
					new Scale(2, 1),
					new Scale(4, 1),
					new Scale(6, 1),
					new Scale(8, 1),
					new Scale(10, 1)
				};
		}


        /// <summary>
        /// Leaves isApplyEnabled at true, so user edits enable the Apply button.
        /// </summary>
        public PageSetupDialog1(Page page)
        {
            // Same tables as in the private constructor; each constructor builds its own copies of
            // them.
            ArchitecturalPredefinedScaleNames = new string[]{
					"3/32'' = 1'0''",
					"1/8'' = 1'0''",
					"3/16'' = 1'0''",
					"1/4'' = 1'0''",
					"3/8'' = 1'0''",
					"1/2'' = 1'0''",
					"3/4'' = 1'0''",
					"1'' = 1'0''",
					"1 1/2'' = 1'0''",
					"3'' = 1'0''"
				};

            ArchitecturalPredefinedScale = new Scale[]{
					new Scale(new MeasurementUnit(0.09375, MeasurementUnitType.Inch),  new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.125, MeasurementUnitType.Inch),    new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.1875, MeasurementUnitType.Inch),   new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.25, MeasurementUnitType.Inch),     new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.375, MeasurementUnitType.Inch),    new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.5, MeasurementUnitType.Inch),      new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.75, MeasurementUnitType.Inch),     new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),        new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1.5, MeasurementUnitType.Inch),      new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(3, MeasurementUnitType.Inch),        new MeasurementUnit(1, MeasurementUnitType.Foot))
				};

            MetricPredefinedScaleNames = new string[]{
					"1mm = 1000mm",
					"1mm = 500mm",
					"1mm = 200mm",
					"1mm = 100mm",
					"1mm = 50mm",
					"1mm = 25mm",
					"1mm = 20mm",
					"1mm = 10mm",
					"1mm = 5mm",
					"1mm = 2.5mm",
					"1mm = 2mm",
					"10mm = 1mm",
					"20mm = 1mm",
					"50mm = 1mm"
				};

            MetricPredefinedScale = new Scale[]{
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(1000, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(500, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(200, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(100, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(50, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(25, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(20, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(10, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(5, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(2.5, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(2, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(10, MeasurementUnitType.Millimeter),  new MeasurementUnit(1, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(20, MeasurementUnitType.Millimeter),  new MeasurementUnit(1, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(50, MeasurementUnitType.Millimeter),  new MeasurementUnit(1, MeasurementUnitType.Millimeter))
				};

            CivilEngineeringPredefinedScaleNames = new string[]{ 
					"1'' = 10' 0''",
					"1'' = 20' 0''",
					"1'' = 30' 0''",
					"1'' = 40' 0''",
					"1'' = 50' 0''",
					"1'' = 60' 0''",
					"1'' = 70' 0''",
					"1'' = 80' 0''",
					"1'' = 90' 0''",
					"1'' = 100' 0''"
				};

            CivilEngineeringPredefinedScale = new Scale[]{ 
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(10, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(20, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(30, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(40, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(50, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(60, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(70, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(80, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(90, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(100, MeasurementUnitType.Foot))
				};

            MechanicalEngineeringPredefinedScaleNames = new string[]{ 
					"1/32 = 1",
					"1/16 = 1",
					"1/8 = 1",
					"1/4 = 1",
					"1/2 = 1",
					"2 = 1",
					"4 = 1",
					"6 = 1",
					"8 = 1",
					"10 = 1"
			};

            MechanicalEngineeringPredefinedScale = new Scale[]{ 
					new Scale(0.03125, 1),
					new Scale(0.0625, 1),
					new Scale(0.125, 1),
					new Scale(0.25, 1),
					new Scale(0.5, 1),
					new Scale(2, 1),
					new Scale(4, 1),
					new Scale(6, 1),
					new Scale(8, 1),
					new Scale(10, 1)
				};
			// Runs after the tables: it copies the page data, creates the controls and fills the
			// size list.
			Initialize(page);
		}

        /// <summary>
        /// Same as the single-argument constructor, except the caller can stop the Apply button
        /// from ever being enabled.
        /// </summary>
        public PageSetupDialog1(Page page, bool isApplyEnabled)
        {
            ArchitecturalPredefinedScaleNames = new string[]{
					"3/32'' = 1'0''",
					"1/8'' = 1'0''",
					"3/16'' = 1'0''",
					"1/4'' = 1'0''",
					"3/8'' = 1'0''",
					"1/2'' = 1'0''",
					"3/4'' = 1'0''",
					"1'' = 1'0''",
					"1 1/2'' = 1'0''",
					"3'' = 1'0''"
				};

            ArchitecturalPredefinedScale = new Scale[]{
					new Scale(new MeasurementUnit(0.09375, MeasurementUnitType.Inch),  new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.125, MeasurementUnitType.Inch),    new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.1875, MeasurementUnitType.Inch),   new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.25, MeasurementUnitType.Inch),     new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.375, MeasurementUnitType.Inch),    new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.5, MeasurementUnitType.Inch),      new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(0.75, MeasurementUnitType.Inch),     new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),        new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1.5, MeasurementUnitType.Inch),      new MeasurementUnit(1, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(3, MeasurementUnitType.Inch),        new MeasurementUnit(1, MeasurementUnitType.Foot))
				};

            MetricPredefinedScaleNames = new string[]{
					"1mm = 1000mm",
					"1mm = 500mm",
					"1mm = 200mm",
					"1mm = 100mm",
					"1mm = 50mm",
					"1mm = 25mm",
					"1mm = 20mm",
					"1mm = 10mm",
					"1mm = 5mm",
					"1mm = 2.5mm",
					"1mm = 2mm",
					"10mm = 1mm",
					"20mm = 1mm",
					"50mm = 1mm"
				};

            MetricPredefinedScale = new Scale[]{
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(1000, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(500, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(200, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(100, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(50, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(25, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(20, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(10, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(5, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(2.5, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Millimeter),   new MeasurementUnit(2, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(10, MeasurementUnitType.Millimeter),  new MeasurementUnit(1, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(20, MeasurementUnitType.Millimeter),  new MeasurementUnit(1, MeasurementUnitType.Millimeter)),
					new Scale(new MeasurementUnit(50, MeasurementUnitType.Millimeter),  new MeasurementUnit(1, MeasurementUnitType.Millimeter))
				};

            CivilEngineeringPredefinedScaleNames = new string[]{ 
					"1'' = 10' 0''",
					"1'' = 20' 0''",
					"1'' = 30' 0''",
					"1'' = 40' 0''",
					"1'' = 50' 0''",
					"1'' = 60' 0''",
					"1'' = 70' 0''",
					"1'' = 80' 0''",
					"1'' = 90' 0''",
					"1'' = 100' 0''"
				};

            CivilEngineeringPredefinedScale = new Scale[]{ 
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(10, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(20, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(30, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(40, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(50, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(60, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(70, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(80, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(90, MeasurementUnitType.Foot)),
					new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch),   new MeasurementUnit(100, MeasurementUnitType.Foot))
				};

            MechanicalEngineeringPredefinedScaleNames = new string[]{ 
					"1/32 = 1",
					"1/16 = 1",
					"1/8 = 1",
					"1/4 = 1",
					"1/2 = 1",
					"2 = 1",
					"4 = 1",
					"6 = 1",
					"8 = 1",
					"10 = 1"
			};

            MechanicalEngineeringPredefinedScale = new Scale[]{ 
					new Scale(0.03125, 1),
					new Scale(0.0625, 1),
					new Scale(0.125, 1),
					new Scale(0.25, 1),
					new Scale(0.5, 1),
					new Scale(2, 1),
					new Scale(4, 1),
					new Scale(6, 1),
					new Scale(8, 1),
					new Scale(10, 1)
				};
			// Stored before Initialize; it is read only later, by the change handlers.
			this.isApplyEnabled = isApplyEnabled;
            Initialize(page);
        }

		/// <summary>
		/// Writes the dialog's edits to the page and returns whether every step succeeded; false
		/// makes buttonOk_Click keep the dialog open. Each step has its own try block, so a bad
		/// display size still lets the size copy go to the page. Each failure shows a message only
		/// in interactive sessions.
		/// </summary>
		private bool ApplyChanges()
		{
			bool isCorrectData = true;

			if (page != null)
			{
				// Sets the page unit to centimetres before the size is written, matching the
				// centimetre unit used to parse typed sizes.
				page.PageUnitType = MeasurementUnitType.Centimeter;

				// set DisplaySize
				try
				{
					// Enum.GetValues returns the values sorted by number, which is the order
					// InitializeComboBoxLists used to build the list.
					Array values = System.Enum.GetValues(typeof(PageDisplaySizeType));

                    if (comboBoxDisplaySize.SelectedIndex >= 0)
                    {
                        // The list holds every PageDisplaySizeType except UserDefined (and its
                        // other names), in enum order, so the list index plus the number of
                        // skipped values maps it back to the enum while those come first.
                        pageSize.SetDisplaySize(new PageDisplaySize((PageDisplaySizeType)values.GetValue(comboBoxDisplaySize.SelectedIndex + values.Length - comboBoxDisplaySize.Items.Count)), true);
                    }
                    else
                    {
                        // No list item is selected, so the text is parsed as a custom size in
                        // centimetres; a parse failure ends up in the catch below.
                        pageSize.SetDisplaySize(PageDisplaySize.Parse(comboBoxDisplaySize.Text, MeasurementUnitType.Centimeter), true);
                    }
				}
				catch (Exception ex)
				{
					// The message box is skipped in non-interactive sessions, but the failure
					// still makes the method return false.
					if (Environment.UserInteractive)
						MessageBox.Show(this, "Incorrect page Display size!" + "\r\n\r\n" + ex.Message, "DorneNor");
					isCorrectData = false;
				}

				// set page Size
				try
				{
                    // The page gets a clone, so later edits in the dialog do not reach it until
                    // the next apply.
                    page.PageSize = (PageSize)pageSize.Clone();
				}
				catch (Exception ex)
				{
					if (Environment.UserInteractive)
						MessageBox.Show(this, ex.Message, "DorneNor");
					isCorrectData = false;
				}

                // Disabled even when a step failed; the next user edit re-enables it.
                buttonApply.Enabled = false;
			}
			// True only when neither step threw. With no page, nothing is written and the result
			// is true.
			return isCorrectData;
		}
        private void buttonApply_Click(object sender, EventArgs e)
        {
            // The result is ignored here; Apply has no DialogResult, so the dialog stays open
            // either way.
            ApplyChanges();
        }

        private void buttonOk_Click(object sender, System.EventArgs e)
        {
            // OK has DialogResult.OK, so the form tries to close after this handler runs. A failed
            // apply sets the flag that OnClosing uses to cancel that close.
            cancelClose = !ApplyChanges();
        }

        /// <summary>
        /// Wired to both SelectedIndexChanged and Leave, so a size picked from the list, or typed
        /// and then left, is applied to the working copy. Each branch first calls SetDisplaySize
        /// with true and retries with false if that throws. A message appears only when both
        /// attempts fail.
        /// </summary>
        private void comboBoxDisplaySize_SizeChanged(object sender, EventArgs e)
        {
            // Ignores changes made while the box is being filled, and dialogs built without a
            // page.
            if (!loading && pageSize != null)
            {
                if (comboBoxDisplaySize.SelectedIndex >= 0)
                {
                    Array values = System.Enum.GetValues(typeof(PageDisplaySizeType));

                    try
                    {
                        // Worked mapping: if the enum held six values and the list five items,
                        // SelectedIndex 0 gives values[0 + 6 - 5], the second enum value.
                        pageSize.SetDisplaySize(new PageDisplaySize((PageDisplaySizeType)values.GetValue(comboBoxDisplaySize.SelectedIndex + values.Length - comboBoxDisplaySize.Items.Count)), true);
                    }
                    catch
                    {
                        // The second attempt passes false for the same size; what that flag
                        // changes is decided inside PageSize.SetDisplaySize.
                        try
                        {
                            // Same enum mapping as above: the list index plus the skipped values.
                            pageSize.SetDisplaySize(new PageDisplaySize((PageDisplaySizeType)values.GetValue(comboBoxDisplaySize.SelectedIndex + values.Length - comboBoxDisplaySize.Items.Count)), false);
                        }
                        catch (Exception ex)
                        {
                            // Reached only after both calls threw; the working copy keeps its
                            // previous display size.
                            if (Environment.UserInteractive)
                                MessageBox.Show(this, "Incorrect display size!" + "\r\n\r\n" + ex.Message, "DorneNor");
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Free text is parsed in centimetres, as in ApplyChanges.
                        pageSize.SetDisplaySize(PageDisplaySize.Parse(comboBoxDisplaySize.Text, MeasurementUnitType.Centimeter), true);
                    }
                    catch
                    {
                        try
                        {
                            pageSize.SetDisplaySize(PageDisplaySize.Parse(comboBoxDisplaySize.Text, MeasurementUnitType.Centimeter), false);
                        }
                        catch (Exception ex)
                        {
                            // Both parses failed, so the working copy keeps its earlier size, and
                            // LoadPageData below puts that size's text back in the box.
                            if (Environment.UserInteractive)
                                MessageBox.Show(this, "Incorrect logical size!" + "\r\n\r\n" + ex.Message, "DorneNor");
                        }
                    }
                }

                // Rewrites the box text from the size the working copy now holds, so the user sees
                // the value that was actually stored.
                LoadPageData(true);

                // Marks the dialog as changed only if the caller allowed Apply.
                buttonApply.Enabled = isApplyEnabled;
            }
        }

        /// <summary>
        /// Typing only enables Apply. The typed value is read later, on Leave, on a selection
        /// change, or in ApplyChanges.
        /// </summary>
        private void comboBoxSize_TextChanged(object sender, EventArgs e)
        {
            if (!loading)
                buttonApply.Enabled = isApplyEnabled;
        }

        private void comboBoxUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Outside loading, a selection change marks the dialog as changed if Apply is allowed.
            if (!loading)
                buttonApply.Enabled = isApplyEnabled;
        }

        /// <summary>
        /// Copies the data the dialog edits from the page before the controls exist. With a null
        /// page the copies are not made, and the handlers that need pageSize do nothing.
        /// </summary>
        private void Initialize(Page page)
        {
            if (page != null)
            {
                this.page = page;
                // A new Size2D built from the width and height, so the dialog's value is separate
                // from the page's.
                this.shadowOffset = new Size2D(page.ShadowOffset.Width, page.ShadowOffset.Height);
                // Cloned so that edits change only the dialog's copy until ApplyChanges.
                this.pageSize = (PageSize)page.PageSize.Clone();
            }

			// Required for Windows Form Designer support
            InitializeComponent();
			// Must come after InitializeComponent, which creates comboBoxDisplaySize.
			InitializeComboBoxLists();
        }

        /// <summary>
        /// Fills the size list with the text of every display size type except UserDefined, in enum
        /// order. The index arithmetic in ApplyChanges and comboBoxDisplaySize_SizeChanged depends
        /// on that order.
        /// </summary>
        private void InitializeComboBoxLists()
        {
            // Keeps the combo box handlers from treating the added items as edits.
            loading = true;
            // Display sizes
            foreach (PageDisplaySizeType value in System.Enum.GetValues(typeof(PageDisplaySizeType)))
            {
                // Left out of the list; a custom size is typed as text and parsed instead.
                if (value != PageDisplaySizeType.UserDefined)
                {
                    PageDisplaySize displaySize = new PageDisplaySize(value);
                    // The item is the size's string form; LoadPageData compares against the same
                    // form with Items.Contains.
                    comboBoxDisplaySize.Items.Add(displaySize.ToString());
                }
            }

            loading = false;
        }

        /// <summary>
        /// Maps a group to its scale array. Any value not matched by a case, Architectural
        /// included, yields ArchitecturalPredefinedScale.
        /// </summary>
        private Scale[] GetPredefineScaleGroup(PredefinedPageScaleGroup scaleGroup)
        {
            switch (scaleGroup)
            {
                case PredefinedPageScaleGroup.Metric:
                    return MetricPredefinedScale;
                case PredefinedPageScaleGroup.CivilEngineering:
                    return CivilEngineeringPredefinedScale;
                case PredefinedPageScaleGroup.MechanicalEngineering:
                    return MechanicalEngineeringPredefinedScale;
                default:
                    return ArchitecturalPredefinedScale;
            }
        }

        /// <summary>
        /// Reports whether scale equals one of the predefined scales and, if so, returns its group
        /// and index through the ref arguments. A non-negative scaleIndex is tried first as a hint
        /// within the given group. Otherwise every group is searched in enum order, and the first
        /// equal entry wins.
        /// </summary>
        private bool IsPredefinedScale(Scale scale, ref PredefinedPageScaleGroup predefinedPageScale, ref int scaleIndex)
        {
            // A negative index skips the hint. A non-negative one must be below the length of that
            // group's array, or the indexing below throws.
            if (scaleIndex >= 0)
            {
                Scale[] scales = GetPredefineScaleGroup(predefinedPageScale);

                // Uses Scale's == operator, so equality means whatever that type defines.
                if (scale == scales[scaleIndex])
                {
                    return true;
                }
            }

            // Reset before the search, so a failed lookup leaves Architectural and 0 in the ref
            // arguments.
            predefinedPageScale = PredefinedPageScaleGroup.Architectural;
            scaleIndex = 0;
            // Example: if the first equal entry is the fourth CivilEngineering scale, the method
            // returns CivilEngineering and index 3.
            foreach (PredefinedPageScaleGroup scaleGroup in System.Enum.GetValues(typeof(PredefinedPageScaleGroup)))
            {
                Scale[] scales = GetPredefineScaleGroup(scaleGroup);

                // Position within the current group, reported back as scaleIndex.
                int index = 0;
                foreach (Scale sc in scales)
                {
                    if (scale == sc)
                    {
                        predefinedPageScale = scaleGroup;
                        scaleIndex = index;
                        return true;
                    }

                    index++;
                }
            }

            // No group held an equal scale; the ref values keep the reset Architectural and 0.
            return false;
        }

        /// <summary>
        /// Copies the working size into the controls under the loading flag, so the events this
        /// raises are not counted as edits.
        /// </summary>
        private void LoadPageData(bool refreshOnly)
		{
			// Checks page but reads pageSize; Initialize sets the two together.
			if (page != null)
			{
                loading = true;

                string[] scale = pageSize.Scale.ToString().Split(':');

                // When the size's text is not one of the list items, the selection is cleared so
                // the box holds it as custom text. Later handlers then take the parse branch.
                comboBoxDisplaySize.Text = pageSize.DisplaySize.ToString();
                if (!comboBoxDisplaySize.Items.Contains(pageSize.DisplaySize.ToString()))
                    comboBoxDisplaySize.SelectedIndex = -1;

                // Both buttons are set explicitly, and the CheckedChanged events this raises are
                // ignored because loading is true.
                radioButtonOrientationPortrait.Checked = (pageSize.Orientation == PageOrientation.Portrait);
                radioButtonOrientationLandscape.Checked = (pageSize.Orientation == PageOrientation.Landscape);

                loading = false;
			}
        }

        /// <summary>
        /// Cancels a close only when the last OK failed, then clears the flag so that a later
        /// Cancel or close still closes the dialog.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call runs Closing subscribers first; the assignment after it overrides
            // whatever they set.
            base.OnClosing(e);

            e.Cancel = cancelClose;
            // Cleared so the cancel applies to a single close attempt.
            cancelClose = false;
        }


		/// <summary>
		/// Shared by both radio buttons. Both fire when the choice moves, and each call sets the
		/// same orientation because it reads only the Landscape button.
		/// </summary>
		private void orientationradioButton_CheckedChanged(object sender, EventArgs e)
		{
            if (!loading && pageSize != null)
            {
                pageSize.Orientation = (radioButtonOrientationLandscape.Checked) ? PageOrientation.Landscape : PageOrientation.Portrait;
                // Reloads the controls from the copy, so the size box shows the size the copy
                // holds after the orientation change.
                LoadPageData(true);

                buttonApply.Enabled = isApplyEnabled;
            }
		}

        /// <summary>
        /// Fills the controls from the working copy once the form loads, after the constructor has
        /// created them.
        /// </summary>
        private void PageSetupDialog_Load(object sender, System.EventArgs e)
		{
			LoadPageData(false);
		}
        private void textBoxPageName_TextChanged(object sender, EventArgs e)
        {
            // Outside loading, any text edit marks the dialog as changed if Apply is allowed.
            if (!loading)
                buttonApply.Enabled = isApplyEnabled;
        }

        private void textBoxShadow_TextChanged(object sender, System.EventArgs e)
        {
            // Same rule as the other text handlers: enable Apply only for user edits, and only
            // when allowed.
            if (!loading)
                buttonApply.Enabled = isApplyEnabled;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The designer components are released only on explicit disposal, not during
                // finalization.
                if (disposing && (components != null))
                {
                    components.Dispose();
                    // Cleared so that a second Dispose call does not dispose them again.
                    components = null;
                }
            }
            finally
            {
                // In finally, so the form's own resources are released even if disposing the
                // components throws.
                base.Dispose(disposing);
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageSetupDialog1));
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxDisplaySize = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.radioButtonOrientationLandscape = new System.Windows.Forms.RadioButton();
            this.radioButtonOrientationPortrait = new System.Windows.Forms.RadioButton();
            this.label13 = new System.Windows.Forms.Label();
            this.buttonApply = new System.Windows.Forms.Button();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOk.Location = new System.Drawing.Point(88, 175);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 3;
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(169, 175);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.comboBoxDisplaySize);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Controls.Add(this.radioButtonOrientationLandscape);
            this.groupBox3.Controls.Add(this.radioButtonOrientationPortrait);
            this.groupBox3.Controls.Add(this.label13);
            this.groupBox3.Location = new System.Drawing.Point(6, 30);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(316, 120);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Page";
            // 
            // comboBoxDisplaySize
            // 
            this.comboBoxDisplaySize.Location = new System.Drawing.Point(120, 24);
            this.comboBoxDisplaySize.Name = "comboBoxDisplaySize";
            this.comboBoxDisplaySize.Size = new System.Drawing.Size(176, 21);
            this.comboBoxDisplaySize.TabIndex = 1;
            this.comboBoxDisplaySize.SelectedIndexChanged += new System.EventHandler(this.comboBoxDisplaySize_SizeChanged);
            this.comboBoxDisplaySize.TextChanged += new System.EventHandler(this.comboBoxSize_TextChanged);
            this.comboBoxDisplaySize.Leave += new System.EventHandler(this.comboBoxDisplaySize_SizeChanged);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(18, 68);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(96, 16);
            this.label11.TabIndex = 6;
            this.label11.Text = "Orientation:";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // radioButtonOrientationLandscape
            // 
            this.radioButtonOrientationLandscape.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonOrientationLandscape.Location = new System.Drawing.Point(203, 65);
            this.radioButtonOrientationLandscape.Name = "radioButtonOrientationLandscape";
            this.radioButtonOrientationLandscape.Size = new System.Drawing.Size(104, 24);
            this.radioButtonOrientationLandscape.TabIndex = 8;
            this.radioButtonOrientationLandscape.Text = "L&andscape";
            this.radioButtonOrientationLandscape.CheckedChanged += new System.EventHandler(this.orientationradioButton_CheckedChanged);
            // 
            // radioButtonOrientationPortrait
            // 
            this.radioButtonOrientationPortrait.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonOrientationPortrait.Location = new System.Drawing.Point(123, 65);
            this.radioButtonOrientationPortrait.Name = "radioButtonOrientationPortrait";
            this.radioButtonOrientationPortrait.Size = new System.Drawing.Size(72, 24);
            this.radioButtonOrientationPortrait.TabIndex = 7;
            this.radioButtonOrientationPortrait.Text = "&Portrait";
            this.radioButtonOrientationPortrait.CheckedChanged += new System.EventHandler(this.orientationradioButton_CheckedChanged);
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(18, 26);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(96, 16);
            this.label13.TabIndex = 0;
            this.label13.Text = "&Size:";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonApply
            // 
            this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonApply.Enabled = false;
            this.buttonApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonApply.Location = new System.Drawing.Point(250, 175);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 23);
            this.buttonApply.TabIndex = 5;
            this.buttonApply.Text = "Apply";
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // PageSetupDialog1
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(337, 210);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PageSetupDialog1";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Page Setup";
            this.Load += new System.EventHandler(this.PageSetupDialog_Load);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
