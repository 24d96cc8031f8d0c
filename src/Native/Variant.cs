using System;
using System.Globalization;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's value: its type, null flag, number (dates as OLE dates, booleans as 0 and 1), and
/// text or bytes on the native heap. 32 bytes.
/// </summary>
public unsafe struct CFDVariant
{
    public DataTypes m_nType;
    public int m_nSize;
    public bool m_bNull;
    public double m_dValue;
    public void* m_pData;

    public static CFDVariant* Construct(CFDVariant* pValue, double number, DataTypes type)
    {
        *pValue = default(CFDVariant);
        pValue->m_nType = type;
        pValue->m_dValue = number;
        return pValue;
    }

    public static CFDVariant* ConstructText(CFDVariant* pValue, string text)
    {
        *pValue = default(CFDVariant);
        pValue->m_nType = DataTypes.fdText;
        pValue->m_nSize = text.Length;
        pValue->m_pData = (void*)Marshal.StringToHGlobalUni(text);
        return pValue;
    }

    public static CFDVariant* ConstructBytes(CFDVariant* pValue, byte[] bytes)
    {
        *pValue = default(CFDVariant);
        pValue->m_nType = DataTypes.fdBinary;
        pValue->m_nSize = bytes.Length;
        pValue->m_pData = NativeMethods.New((uint)bytes.Length);
        Marshal.Copy(bytes, 0, (IntPtr)pValue->m_pData, bytes.Length);
        return pValue;
    }

    public static CFDVariant* ConstructNull(CFDVariant* pValue, DataTypes type)
    {
        *pValue = default(CFDVariant);
        pValue->m_nType = type;
        pValue->m_bNull = true;
        return pValue;
    }

    /// <summary>
    /// Frees the text or bytes; the variant itself is left to its owner.
    /// </summary>
    public static void Release(CFDVariant* pValue)
    {
        NativeMethods.Delete(pValue->m_pData);
        pValue->m_pData = null;
    }

    /// <summary>
    /// The value as a CLR object of its type; null for a null variant.
    /// </summary>
    public static object ToObject(CFDVariant* pValue)
    {
        if (pValue == null || pValue->m_bNull)
        {
            return null;
        }
        switch (pValue->m_nType)
        {
            case DataTypes.fdText:
                return new string((char*)pValue->m_pData);
            case DataTypes.fdBinary:
                byte[] bytes = new byte[pValue->m_nSize];
                Marshal.Copy((IntPtr)pValue->m_pData, bytes, 0, bytes.Length);
                return bytes;
            case DataTypes.fdBoolean:
                return pValue->m_dValue != 0;
            case DataTypes.fdDateTime:
                return DateTime.FromOADate(pValue->m_dValue);
            default:
                return pValue->m_dValue;
        }
    }

    internal static double GetNumber(CFDVariant* pValue)
    {
        if (pValue->m_nType == DataTypes.fdText)
        {
            return double.Parse(new string((char*)pValue->m_pData), CultureInfo.InvariantCulture);
        }
        return pValue->m_dValue;
    }
}

internal partial class Module1
{
    [ThreadStatic]
    private static IntPtr binaryText;

    unsafe internal static CFDVariant* VariantConstruct(CFDVariant* pValue, byte value, DataTypes type) => CFDVariant.Construct(pValue, value, type);

    unsafe internal static CFDVariant* VariantConstruct(CFDVariant* pValue, int value, DataTypes type) => CFDVariant.Construct(pValue, value, type);

    unsafe internal static CFDVariant* VariantConstruct(CFDVariant* pValue, short value, DataTypes type) => CFDVariant.Construct(pValue, value, type);

    unsafe internal static CFDVariant* VariantConstruct(CFDVariant* pValue, float value, DataTypes type) => CFDVariant.Construct(pValue, value, type);

    unsafe internal static CFDVariant* VariantConstruct(CFDVariant* pValue, double value, DataTypes type) => CFDVariant.Construct(pValue, value, type);

    unsafe internal static byte VariantGetByte(CFDVariant* pValue) => (byte)CFDVariant.GetNumber(pValue);

    /// <summary>
    /// The value unshortened, for the caller's Convert.ToInt16 to check its range.
    /// </summary>
    unsafe internal static double VariantGetShort(CFDVariant* pValue) => CFDVariant.GetNumber(pValue);

    unsafe internal static int VariantGetInt(CFDVariant* pValue) => (int)CFDVariant.GetNumber(pValue);

    /// <summary>
    /// The value as a C++ long, 32 bits.
    /// </summary>
    unsafe internal static int VariantGetLong(CFDVariant* pValue) => (int)CFDVariant.GetNumber(pValue);

    unsafe internal static float VariantGetFloat(CFDVariant* pValue) => (float)CFDVariant.GetNumber(pValue);

    unsafe internal static double VariantGetDouble(CFDVariant* pValue) => CFDVariant.GetNumber(pValue);

    unsafe internal static byte* VariantGetBytes(CFDVariant* pValue) => (byte*)pValue->m_pData;

    unsafe internal static int VariantIsNull(CFDVariant* pValue) => pValue->m_bNull ? 1 : 0;

    /// <summary>
    /// The value's text: a text variant's own characters, else the value written in the invariant
    /// culture, kept in the variant until it is released. A null value reads as empty text. A
    /// binary value's text is its bytes in hexadecimal, kept in this thread's buffer until the
    /// next binary value is read, since the variant's data holds the bytes.
    /// </summary>
    unsafe internal static char* VariantGetString(CFDVariant* pValue)
    {
        if (pValue->m_nType == DataTypes.fdBinary && !pValue->m_bNull)
        {
            Marshal.FreeHGlobal(binaryText);
            binaryText = Marshal.StringToHGlobalUni(BitConverter.ToString((byte[])CFDVariant.ToObject(pValue)).Replace("-", ""));
            return (char*)binaryText;
        }
        if (pValue->m_pData == null)
        {
            string text = pValue->m_bNull ? "" : Convert.ToString(CFDVariant.ToObject(pValue), CultureInfo.InvariantCulture);
            pValue->m_pData = (void*)Marshal.StringToHGlobalUni(text);
        }
        return (char*)pValue->m_pData;
    }
}
