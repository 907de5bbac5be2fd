// Engine stand-in: a font asset is its name; no glyphs.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        /// <summary>A blank font asset.</summary>
        internal Font() { }

        public Font(string name) { this.name = name; }
    }
}
