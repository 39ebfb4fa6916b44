// Stands in for Unity's UnityEngine.UI.GraphicRaycaster: marks a canvas as taking pointer input.
// Input is delivered straight to the named object (see PointerInput), so it holds no state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
