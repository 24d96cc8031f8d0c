using System;

namespace Interlayer
{
    /// <summary>
    /// An error of the library, carrying its message.
    /// </summary>
    public class ILException : Exception
    {
        public ILException(string message)
            : base(message)
        {
        }
    }
}
