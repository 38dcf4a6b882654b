// Stand-in for the parts of the procedural image UI library (namespace UnityEngine.UI.ProceduralImage) that src/ lacks: the image and the hash its modifiers fill.
// Declaring the type ProceduralImage inside its own namespace lets the callers resolve the type: from within that namespace the type is found before the namespace of the same name.
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
    }

    public struct ModifierHash
    {
    }
}
