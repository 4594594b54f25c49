using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace IxdaLio.DrariRix.Design
{
  /// <summary>
  /// TypeConverter that offers "None" and the names of the registered layout engines as layout styles.
  /// </summary>
  public class LayoutStyleConverter : TypeConverter
  {
    /// <summary>
    /// Returns a collection of standard values for the data type this validator is designed for.
    /// </summary>
    /// <param name="context">an <see cref="ITypeDescriptorContext" /> that specifies the context of the operation.</param>
    /// <returns>a <see cref="StandardValuesCollection"/> that holds a standard set of valid values.</returns>
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      // Standard values are listed only when a property grid supplies an instance; with no context
      // or instance the base converter's result is returned instead.
      if (context != null && context.Instance != null)
      {
        ArrayList list = new ArrayList();
        // "None" always comes first, ahead of whatever names the layout engine registry returns at
        // the time of the call.
        list.Add("None");
        string[] registeredNames = LayoutEngines.GetRegisteredNames();
        list.AddRange(registeredNames);
        return new StandardValuesCollection(list);
      }

      return base.GetStandardValues(context);
    }

    /// <summary>
    /// Returns whether this object supports a standard set of values that can be picked from a list.
    /// </summary>
    /// <param name="context">an <see cref="ITypeDescriptorContext" /> that specifies the context of the operation.</param>
    /// <returns>Always <b>true</b> because the property can be displayed as a drop down list that contains standard values.</returns>
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      // Exclusivity is not overridden, so the base result applies and the list is offered as
      // suggestions rather than the only allowed entries.
      return true;
    }
  }
}
