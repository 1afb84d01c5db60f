/*
 * Stand-in for Coffee.UIExtensions (the Unmask package): Unmask and UnmaskRaycastFilter
 * as plain components that keep their values and cut no hole. Only the members the game calls.
 */
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class Unmask : MonoBehaviour
    {
        // A property, not a field, so the engine's filling of serialized fields leaves it null.
        public RectTransform fitTarget { get; set; }
    }

    public class UnmaskRaycastFilter : MonoBehaviour
    {
    }
}
