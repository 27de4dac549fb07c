// Small replacement for Autohand, the engine's hand-physics library: only the hand and grabbable
// members this project calls, written from its callers. A grab records what the hand holds and
// the hit it was taken at; no joint or physics is made.
using UnityEngine;

namespace Autohand
{
    public class Grabbable : MonoBehaviour
    {
        public bool isDoorOrDrawer;
    }

    public class Hand : MonoBehaviour
    {
        public Grabbable holdingObj;
        public Grabbable selectedGrabbable;
        public int handLayers;              // Layer mask of the hand's own layers
        public Transform palmTransform;
        public CustomRaycastHit grabHit;    // The hit the held object was grabbed at

        // A hit without a collider grabs nothing.
        public void GrabObject(CustomRaycastHit hit, Grabbable grab)
        {
            if (hit.collider == null)
                return;
            holdingObj = grab;
            grabHit = hit;
        }

        public class CustomRaycastHit
        {
            public Vector3 point, normal;
            public Collider collider;

            public CustomRaycastHit(Vector3 point, Vector3 normal, Collider collider)
            {
                this.point = point;
                this.normal = normal;
                this.collider = collider;
            }
        }
    }
}
