/*
 * Each check throws ILException naming the file kind unless its path names an existing file; a
 * null or empty path fails the same way.
 */
using System.IO;

namespace Interlayer.Connections
{
    public partial class InterlayerSSL
    {
        public void CheckCACertificate()
        {
            CheckFile(m_EditCACertificate, "CA certificate");
        }

        public void CheckClientCertificate()
        {
            CheckFile(m_EditClientCertificate, "client certificate");
        }

        public void CheckClientKey()
        {
            CheckFile(m_EditClientKey, "client key");
        }

        private static void CheckFile(string path, string name)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new ILException("Select an existing " + name + " file.");
            }
        }
    }
}
