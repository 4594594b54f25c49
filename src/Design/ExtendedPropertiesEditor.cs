using System;
using IxdaLio.Utility;
 
 namespace IxdaLio.DrariRix.Design
{
 
 /// <summary>
 /// Editor for extended property bags.
 /// </summary>
 public sealed class ExtendedPropertiesEditor : PropertyBagEditor
 {
  /// <summary>
  /// Passes a fixed title for the bag editor.
  /// </summary>
  public ExtendedPropertiesEditor(System.Type type) : base(type, "Extended Properties Editor") 
  {
  }
 }
		 
}
