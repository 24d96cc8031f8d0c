/*
 * Deletes the session manager and clears the field, so the object no longer points at freed
 * memory.
 */
namespace Interlayer.Connections
{
    public partial class InterlayerConnections
    {
        /// <summary>
        /// Releases the session manager.
        /// </summary>
        public unsafe void Interlayer_DetachSessionManager()
        {
            NativeMethods.Delete(m_SessionManager);
            m_SessionManager = null;
        }
    }
}
