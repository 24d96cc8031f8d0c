/*
 * Declares a class that holds no state and has only a public parameterless constructor.
 */
namespace Interlayer.Warning
{
  public class WarningAddError
  {
    public WarningAddError()
    {
    }
  }
}
