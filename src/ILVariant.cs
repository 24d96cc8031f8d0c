using System;
using System.Runtime.InteropServices;

namespace Interlayer
{
  /// <summary>
  /// Represents an OLE Automation VARIANT.
  /// </summary>
  public partial class ILVariant : IDisposable
  {
    /// <summary>
    /// Constructs a new ILVariant in memory.
    /// </summary>
    public ILVariant()
    {

    }

    /// <summary>
    /// Releases the resources held by this instance.
    /// </summary>
    private void ReleaseResources()
    {
    }

    #region Static Methods

    /// <summary>
    /// Maps a CLR value to a native variant by the requested field type. Only fdText, fdNumeric,
    /// fdDateTime and fdBinary are handled; any other type, and a null value, yield a null pointer,
    /// so callers must check the result.
    /// </summary>
    public unsafe static CFDVariant* GetValue(object val, DataTypes dtType)
    {
      CFDVariant* result = null;

      if (val != null)
      {
        switch (dtType)
        {
          case DataTypes.fdText:
            result = ILVariant.GetValueAsString(val);
            break;
          case DataTypes.fdNumeric:
            // Numeric values go through the double path, so a fraction keeps its precision.
            result = ILVariant.GetValueAsDouble(val);
            break;
          case DataTypes.fdDateTime:
            result = ILVariant.GetValueAsDateTime(val);
            break;
          case DataTypes.fdBinary:
            result = ILVariant.GetValueAsBin(val);
            break;
          default:
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Gets the value of a variant, 'val', as its associated CLR type.
    /// </summary>
    /// <param name="pValue">Pointer to the CFDVariant whose value is requested.</param>
    /// <returns>The requested value as a CLR object type.</returns>
    public unsafe static byte* GetValueAsBin(CFDVariant* pValue)
    {
      // Returns a raw native pointer; this method neither copies nor frees the bytes, so their
      // lifetime stays with the variant passed in.
      return Module1.VariantGetBytes(pValue);
    }

    /// <summary>
    /// Conversion of the given CLR object, 'val', a byte array, to a binary variant.
    /// </summary>
    /// <param name="val">The CLR object to convert to some OLE Automation variant.</param>
    /// <returns>A variant containing the bytes.</returns>
    public unsafe static CFDVariant* GetValueAsBin(object val)
    {
      CFDVariant* value = (CFDVariant*)NativeMethods.New(32);
      bool constructed = false;

      try
      {
        if (value != null)
        {
          CFDVariant* result = CFDVariant.ConstructBytes(value, (byte[])val);
          constructed = true;
          return result;
        }
        else
        {
          constructed = true;
          return null;
        }
      }
      finally
      {
        if (!constructed)
        {
          NativeMethods.Delete(value);
        }
      }
    }

    /// <summary>
    /// Gets the value of a variant, 'val', as its associated CLR type.
    /// </summary>
    /// <param name="pValue">Pointer to the CFDVariant whose value is requested.</param>
    /// <returns>The requested value as a CLR object type.</returns>
    public unsafe static string GetValueAsString(CFDVariant* pValue)
    {
      // Copies the native characters into a new managed string before returning, so the result
      // remains usable after the variant itself is released.
      return new String(Module1.VariantGetString(pValue));
    }

    /// <summary>
    /// Gets the value of a variant, 'val', as its associated CLR type.
    /// </summary>
    /// <param name="pValue">Pointer to the CFDVariant whose value is requested.</param>
    /// <returns>The requested value as a CLR object type.</returns>
    public unsafe static byte GetValueAsByte(CFDVariant* pValue)
    {
      return Module1.VariantGetByte(pValue);
    }

    /// <summary>
    /// Converts the given CLR object, 'val', to an OLE Automation variant.
    /// </summary>
    /// <param name="val">The CLR object to convert to some OLE Automation variant.</param>
    /// <returns>A variant containing the converted value.</returns>
    public unsafe static CFDVariant* GetValueAsByte(object val)
    {

      try
      {
        // Allocates 32 bytes of native memory for the variant before it is constructed.
        CFDVariant* value = (CFDVariant*)NativeMethods.New(32);
        // Stays false until construction returns, so the finally block frees the buffer only when
        // the conversion or the native call throws; on success the caller takes ownership of the
        // returned pointer.
        bool constructed = false;

        try
        {
          if (value != null)
          {
            // Convert.ToByte throws OverflowException for values outside 0..255 and
            // FormatException for text that does not parse; only FormatException is caught below.
            CFDVariant* result = Module1.VariantConstruct(value, Convert.ToByte(val), DataTypes.fdNumeric);
            constructed = true;
            return result;
          }
          else
          {
            // Set here as well so the finally block does not delete a null pointer.
            constructed = true;
            return null;
          }
        }
        finally
        {
          if (!constructed)
          {
            NativeMethods.Delete(value);
          }
        }
      }
      catch (FormatException)
      {
        // Text that does not parse as a number is stored as a string variant instead, so
        // non-numeric input still yields a variant rather than an error. The buffer has already
        // been freed by the inner finally by the time this runs.
        return GetValueAsString(val);
      }
    }

    /// <summary>
    /// Gets the value of a variant, 'val', as its associated CLR type.
    /// </summary>
    /// <param name="pValue">Pointer to the CFDVariant whose value is requested.</param>
    /// <returns>The requested value as a CLR object type.</returns>
    public unsafe static Int16 GetValueAsShort(CFDVariant* pValue)
    {
      // Convert.ToInt16 throws OverflowException if the native value falls outside -32768..32767.
      return Convert.ToInt16(Module1.VariantGetShort(pValue));
    }

    /// <summary>
    /// Converts the given CLR object, 'val', to an OLE Automation variant.
    /// </summary>
    /// <param name="val">The CLR object to convert to some OLE Automation variant.</param>
    /// <returns>A variant containing the converted value.</returns>
    public unsafe static CFDVariant* GetValueAsShort(object val)
    {

      try
      {
        CFDVariant* value = (CFDVariant*)NativeMethods.New(32);
        bool constructed = false;

        try
        {
          if (value != null)
          {
            // Convert.ToInt16 overflows outside -32768..32767, and that OverflowException is not
            // caught, so it reaches the caller after the buffer is freed.
            CFDVariant* result = Module1.VariantConstruct(value, Convert.ToInt16(val), DataTypes.fdNumeric);
            constructed = true;
            return result;
          }
          else
          {
            constructed = true;
            return null;
          }
        }
        finally
        {
          if (!constructed)
          {
            NativeMethods.Delete(value);
          }
        }
      }
      catch (FormatException)
      {
        return GetValueAsString(val);
      }
    }

    /// <summary>
    /// Gets the value of a variant, 'val', as its associated CLR type.
    /// </summary>
    /// <param name="pValue">Pointer to the CFDVariant whose value is requested.</param>
    /// <returns>The requested value as a CLR object type.</returns>
    public unsafe static Int32 GetValueAsInt(CFDVariant* pValue)
    {
      return Module1.VariantGetInt(pValue);
    }

    /// <summary>
    /// Converts the given CLR object, 'val', to an OLE Automation variant.
    /// </summary>
    /// <param name="val">The CLR object to convert to some OLE Automation variant.</param>
    /// <returns>A variant containing the converted value.</returns>
    public unsafe static CFDVariant* GetValueAsInt(object val)
    {

      try
      {
        CFDVariant* value = (CFDVariant*)NativeMethods.New(32);
        bool constructed = false;

        try
        {
          if (value != null)
          {
            // Convert.ToInt32 rounds fractional input to the nearest even integer, so 2.5 becomes
            // 2 and 3.5 becomes 4.
            CFDVariant* result = Module1.VariantConstruct(value, Convert.ToInt32(val), DataTypes.fdNumeric);
            constructed = true;
            return result;
          }
          else
          {
            constructed = true;
            return null;
          }
        }
        finally
        {
          if (!constructed)
          {
            NativeMethods.Delete(value);
          }
        }
      }
      catch (FormatException)
      {
        return GetValueAsString(val);
      }
    }


    /// <summary>
    /// Gets the value of a variant, 'val', as its associated CLR type.
    /// </summary>
    /// <param name="pValue">Pointer to the CFDVariant whose value is requested.</param>
    /// <returns>The requested value as a CLR object type.</returns>
    public unsafe static Int32 GetValueAsLong(CFDVariant* pValue)
    {
      return Module1.VariantGetLong(pValue);
    }

    /// <summary>
    /// Converts the given CLR object, 'val', to an OLE Automation variant.
    /// </summary>
    /// <param name="val">The CLR object to convert to some OLE Automation variant.</param>
    /// <returns>A variant containing the converted value.</returns>
    public unsafe static CFDVariant* GetValueAsLong(object val)
    {

      try
      {
        CFDVariant* value = (CFDVariant*)NativeMethods.New(32);
        bool constructed = false;

        try
        {
          if (value != null)
          {
            // The 64-bit value is narrowed with a checked cast, so anything beyond the Int32
            // range throws OverflowException after the buffer is freed.
            CFDVariant* result = Module1.VariantConstruct(value, checked((int)Convert.ToInt64(val)), DataTypes.fdNumeric);
            constructed = true;
            return result;
          }
          else
          {
            constructed = true;
            return null;
          }
        }
        finally
        {
          if (!constructed)
          {
            NativeMethods.Delete(value);
          }
        }
      }
      catch (FormatException)
      {
        return GetValueAsString(val);
      }
    }
    /// <summary>
    /// Gets the value of a variant, 'val', as its associated CLR type.
    /// </summary>
    /// <param name="pValue">Pointer to the CFDVariant whose value is requested.</param>
    /// <returns>The requested value as a CLR type.</returns>
    public unsafe static Single GetValueAsFloat(CFDVariant* pValue)
    {
      return Module1.VariantGetFloat(pValue);
    }

    /// <summary>
    /// Converts the given CLR object, 'val', to an OLE Automation variant.
    /// </summary>
    /// <param name="val">The CLR object to convert to some OLE Automation variant.</param>
    /// <returns>A variant containing the converted value.</returns>
    public unsafe static CFDVariant* GetValueAsFloat(object val)
    {

      try
      {
        CFDVariant* value = (CFDVariant*)NativeMethods.New(32);
        bool constructed = false;

        try
        {
          if (value != null)
          {
            // Convert.ToSingle keeps about seven significant digits, so 123456789 is stored as
            // 123456792.
            CFDVariant* result = Module1.VariantConstruct(value, Convert.ToSingle(val), DataTypes.fdNumeric);
            constructed = true;
            return result;
          }
          else
          {
            constructed = true;
            return null;
          }
        }
        finally
        {
          if (!constructed)
          {
            NativeMethods.Delete(value);
          }
        }
      }
      catch (FormatException)
      {
        return GetValueAsString(val);
      }
    }

    /// <summary>
    /// Gets the value of a variant, 'val', as its associated CLR type.
    /// </summary>
    /// <param name="pValue">Pointer to the CFDVariant whose value is requested.</param>
    /// <returns>The requested value as a CLR type.</returns>
    public unsafe static Double GetValueAsDouble(CFDVariant* pValue)
    {
      return Module1.VariantGetDouble(pValue);
    }

    /// <summary>
    /// Converts the given CLR object, 'val', to an OLE Automation variant.
    /// </summary>
    /// <param name="val">The CLR object to convert to some OLE Automation variant.</param>
    /// <returns>A variant containing the converted value.</returns>
    public unsafe static CFDVariant* GetValueAsDouble(object val)
    {

      try
      {
        CFDVariant* value = (CFDVariant*)NativeMethods.New(32);
        bool constructed = false;

        try
        {
          if (value != null)
          {
            CFDVariant* result = Module1.VariantConstruct(value, Convert.ToDouble(val), DataTypes.fdNumeric);
            constructed = true;
            return result;
          }
          else
          {
            constructed = true;
            return null;
          }
        }
        finally
        {
          if (!constructed)
          {
            NativeMethods.Delete(value);
          }
        }
      }
      catch (FormatException)
      {
        return GetValueAsString(val);
      }
    }

    /// <summary>
    /// Conversion of the given CLR object, 'val', to a date variant holding an OLE date; null for
    /// null.
    /// </summary>
    /// <param name="val">The CLR object to convert to some OLE Automation variant.</param>
    /// <returns>A variant containing the converted value.</returns>
    public static unsafe CFDVariant* GetValueAsDateTime(object val)
    {
      if (val == null)
      {
        return null;
      }

      try
      {
        CFDVariant* value = (CFDVariant*)NativeMethods.New(32);
        bool constructed = false;

        try
        {
          if (value != null)
          {
            CFDVariant* result = Module1.VariantConstruct(value, Convert.ToDateTime(val).ToOADate(), DataTypes.fdDateTime);
            constructed = true;
            return result;
          }
          else
          {
            constructed = true;
            return null;
          }
        }
        finally
        {
          if (!constructed)
          {
            NativeMethods.Delete(value);
          }
        }
      }
      catch (FormatException)
      {
        return GetValueAsString(val);
      }
    }

    #endregion

    /// <summary>
    /// Frees all resources used by this instance.
    /// </summary>
    /// <param name="e">True when called from Dispose().</param>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
    {
      // Resources are released only on an explicit Dispose; no finalizer calls this with false.
      if (e)
      {
        this.ReleaseResources();
      }
    }

    /// <summary>
    /// Disposes of this instance.
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
      // Also suppresses the finalizer of any derived class, because this is the public entry
      // point.
      GC.SuppressFinalize(this);
    }
  }
}
