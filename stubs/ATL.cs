// Stand-in for ATL's CString, the engine's string: its characters, NUL-terminated UTF-16, live on
// the native heap. Only what the library calls is here.
using System;
using System.Runtime.InteropServices;

namespace ATL
{
    public unsafe struct CString
    {
        private static readonly char* s_empty = (char*)NativeMethods.New(2);

        private char* m_pszData;

        /// <summary>
        /// The characters; an empty string when nothing was set.
        /// </summary>
        public char* GetString()
        {
            return m_pszData != null ? m_pszData : s_empty;
        }

        public void SetString(string value)
        {
            Empty();
            if (!string.IsNullOrEmpty(value))
            {
                m_pszData = (char*)Marshal.StringToHGlobalUni(value);
            }
        }

        public override string ToString()
        {
            return new string(GetString());
        }

        public void Empty()
        {
            if (m_pszData != null)
            {
                Marshal.FreeHGlobal((IntPtr)m_pszData);
                m_pszData = null;
            }
        }
    }
}
