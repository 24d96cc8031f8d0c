using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Interlayer
{
  /// <summary>
  /// Holds the one shared recordset handed out by GetInstance; the public constructor still permits
  /// further, independent instances.
  /// </summary>
  public sealed class Recordset : IDisposable
  {
    private static Recordset _instance = null;

    /// <summary>
    /// Pobiera instancjê obiektu Recordset
    /// </summary>
    /// <returns>Recordset or null</returns>
    public static Recordset GetInstance()
    {
      // Lazy creation without locking: two threads calling this at the same moment can each create
      // an instance, and only the last one assigned is kept.
      if (_instance == null)
        _instance = new Recordset();
      return _instance;
    }

    public Recordset()
    {
    }

    /// <summary>
    /// Class destructor.
    /// </summary>
    private void DestroyInstance()
    {
      // This block runs only when _instance is null, so the cast is always null and Dispose is
      // never reached.
      if (_instance == null)
      {
        IDisposable disposable = _instance;
        if (disposable != null)
          disposable.Dispose();
      }
    }

    /// <summary>
    /// Class finalizer.
    /// </summary>
    private void FinalizeInstance()
    {
      if (_instance == null)
      {
        IDisposable disposable = _instance;
        if (disposable != null)
          disposable.Dispose();
      }
    }

    #region IDisposable Members

    /// <summary>
    /// Frees resources used by this instance.
    /// </summary>
    /// <param name="e">True when called from Dispose().</param>
    [HandleProcessCorruptedStateExceptions]
    protected void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
    {
      // Both branches end up disposing nothing: the true branch only acts when _instance is null,
      // and FinalizeInstance has the same check.
      if (e)
      {
        if (_instance == null)
        {
          IDisposable disposable = _instance;
          if (disposable != null)
            disposable.Dispose();
        }
      }
      else
      {
        FinalizeInstance();
      }
    }

    /// <summary>
    /// Disposes of this instance.
    /// </summary>
    public void Dispose()
    {
      // Dispose(true) changes no state, so repeated calls are harmless.
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
