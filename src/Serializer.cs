namespace Interlayer
{
    /// <summary>
    /// What the host hands to the Serialize methods; they write nothing to it.
    /// </summary>
    public class Serializer
    {
    }
}
