// Engine stand-in (UI part): the sprite-utility namespace, imported by a script that uses nothing from it.
namespace UnityEngine.Sprites
{
    /// <summary>Keeps the namespace declared; the scripts call nothing in it.</summary>
    internal static class DataUtility
    {
    }
}
