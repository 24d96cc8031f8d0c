using System;
using System.Globalization;

namespace Interlayer
{
  public partial class ILVariant
  {
    /// <summary>
    /// Converts the given CLR object, 'val', to a text variant.
    /// </summary>
    /// <param name="val">The CLR object to convert to some OLE Automation variant.</param>
    /// <returns>A variant containing the value's text.</returns>
    public unsafe static CFDVariant* GetValueAsString(object val)
    {
      CFDVariant* value = (CFDVariant*)NativeMethods.New(32);
      return CFDVariant.ConstructText(value, Convert.ToString(val, CultureInfo.InvariantCulture));
    }
  }
}
