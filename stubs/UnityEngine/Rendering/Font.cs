// Stands in for Unity's Font: a named font asset (from a theme bundle); glyphs are not read.
namespace UnityEngine
{
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}
