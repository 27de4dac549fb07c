/*
 * Grabs the hand's selected grabbable through Autohand. A supplied raycast hit is passed straight
 * to GrabObject; otherwise a hit is built by casting a ray from the palm toward the target. For
 * ordinary objects the ray aims at the "MeshCenter" child, and for doors and drawers it aims at
 * the handle position given by Open. The hits are sorted by distance and the first one that
 * belongs to the target is kept. Each call also draws the ray with scene objects held in a static
 * array, and the next call destroys them. GetClosestPoint returns the nearest surface point among
 * the grabbable's colliders, or positiveInfinity when none qualifies.
 */
using UnityEngine;
using System.Linq;

namespace Legent
{
    public class AutoHandGrab
    {
        // The debug objects and materials of the last ray drawn.
        private static Object[] debugObjects = new Object[0];

        /// <summary>
        /// Customized grab function for releasing bug, simulating the logic in Hand.Raycast and Hand.OnTriggerStay
        /// DO NOT MODIFY AUTOHAND CODE DIRECTLY FOR FINISHING THIS!
        /// </summary>
        public static void Grab(Autohand.Hand hand, Autohand.Hand.CustomRaycastHit customRaycastHit)
        {
            // A grab happens only while the hand holds nothing, and a supplied hit skips all
            // raycasting.
            if (hand.holdingObj == null && customRaycastHit != null)
            {
                hand.GrabObject(customRaycastHit, hand.selectedGrabbable);
            }
            else if (hand.holdingObj == null)
            {

                #region variables
                var ray = new Ray();
                RaycastHit rayHit;
                GameObject objectHit = null;                                            //The object hit during a raycast
                RaycastHit hit = new RaycastHit();

                // Inverting the hand layers keeps the raycast from hitting the hand's own
                // colliders.
                var handMask = ~hand.handLayers;

                var col = hand.selectedGrabbable.GetComponentsInChildren<Collider>();
                // This returns positiveInfinity when the grabbable has no colliders or only
                // non-convex mesh colliders.
                Vector3 point = GetClosestPoint(col, hand.palmTransform.position);
                if (point != Vector3.positiveInfinity)
                {
                	ray.direction = point - hand.palmTransform.position;
                }
                else
                {
                    ray.direction = hand.palmTransform.forward;
                }


                ray.origin = hand.palmTransform.position;

                // if hand.palmTransform.forward is used, the ray will hit other objects
                Vector3 rayEnd;
                if (!hand.selectedGrabbable.isDoorOrDrawer)
                {
                    // This needs a child named "MeshCenter"; if there is none, Find returns null
                    // and reading position throws.
                    rayEnd = hand.selectedGrabbable.transform.Find("MeshCenter").position;
                }
                else
                {
                    // Only the first item of the returned tuple is used as the aim point.
                    rayEnd = hand.selectedGrabbable.GetComponent<Open>().GetHandlePosition(hand.transform.position).Item1;
                }

                ray.direction = rayEnd - hand.palmTransform.position;
                #endregion

                // The range is unlimited and trigger colliders are ignored. RaycastAll gives hits
                // in no guaranteed order, which is why they are sorted.
                var hits = Physics.RaycastAll(ray, float.PositiveInfinity, handMask, QueryTriggerInteraction.Ignore);
                // after sorted, hits[0] is the closest, i.e. the object to be grabbed
                hits = hits.OrderBy(candidate => Vector3.Distance(ray.origin, candidate.point)).ToArray();

                // The direction is zero only when the palm sits exactly on the aim point; in that
                // case no hit is accepted.
                if (ray.direction != Vector3.zero && hits.Length != 0)
                {
                    foreach (var possibleHit in hits)
                    {
                        var possibleHitObj = possibleHit.collider.gameObject;

                        bool isTargetMet = false;

                        // An ordinary object matches when a collider's root object is the
                        // grabbable. A door or drawer must be hit on its own GameObject, so a
                        // collider on one of its children does not count.
                        if (!hand.selectedGrabbable.isDoorOrDrawer)
                        {
                            // top-level object
                            if (Utils.GetRootObject(possibleHitObj) == hand.selectedGrabbable.gameObject)
                            {
                                isTargetMet = true;
                            }
                        }
                        else
                        {
                            if (possibleHitObj == hand.selectedGrabbable.gameObject)
                            {
                                isTargetMet = true;
                            }
                        }

                        if (isTargetMet)
                        {
                            rayHit = possibleHit;
                            objectHit = possibleHit.collider.gameObject;
                            hit = possibleHit;
                            // Because the hits are sorted nearest first, stopping at the first
                            // match keeps the closest qualifying hit.
                            break;
                        }
                    }
                }

                #region drawDebug for visualizing the ray
                // Every call replaces the last call's three scene objects. The direction is not
                // normalized, so the line is 10 times the palm-to-aim distance: an aim point 0.3 m
                // away draws a 3 m line.
                Vector3 lineStart = ray.origin;
                Vector3 lineEnd = ray.origin + ray.direction * 10f;
                // The stored array also holds the three materials created below, so they are
                // destroyed together with the objects.
                foreach (var debugObject in debugObjects)
                {
                    Object.Destroy(debugObject);
                }

                GameObject lineStartObj = new GameObject("RAY START");
                MeshFilter lineStartMeshFilter = lineStartObj.AddComponent<MeshFilter>();
                lineStartMeshFilter.mesh = Resources.GetBuiltinResource<Mesh>("New-Sphere.fbx");
                MeshRenderer lineStartMeshRenderer = lineStartObj.AddComponent<MeshRenderer>();
                lineStartMeshRenderer.material = new Material(Shader.Find("Standard"));
                lineStartObj.transform.position = lineStart;
                lineStartObj.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);

                GameObject lineEndObj = new GameObject("RAY END");
                MeshFilter lineEndMeshFilter = lineEndObj.AddComponent<MeshFilter>();
                lineEndMeshFilter.mesh = Resources.GetBuiltinResource<Mesh>("New-Sphere.fbx");
                MeshRenderer lineEndMeshRenderer = lineEndObj.AddComponent<MeshRenderer>();
                lineEndMeshRenderer.material = new Material(Shader.Find("Standard"));
                // The end sphere marks the aim point rayEnd. The line itself ends at lineEnd, ten
                // times farther along the same direction.
                lineEndObj.transform.position = rayEnd;
                lineEndObj.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);

                GameObject lineObj = new GameObject("RAY LINE");
                LineRenderer line = lineObj.AddComponent<LineRenderer>();

                line.startWidth = 0.01f;
                line.endWidth = 0.01f;
                line.positionCount = 2;
                line.material = new Material(Shader.Find("Particles/Standard Unlit"));
                line.startColor = Color.red;
                line.endColor = Color.red;
                line.SetPosition(0, lineStart);
                line.SetPosition(1, lineEnd);
                // sharedMaterial returns the instance assigned above, so each new material is kept
                // here until the next call destroys it.
                debugObjects = new Object[] { lineStartObj, lineEndObj, lineObj, lineStartMeshRenderer.sharedMaterial, lineEndMeshRenderer.sharedMaterial, line.sharedMaterial };
                #endregion

                // If no hit matched, hit is still the default RaycastHit, so the point and normal
                // are zero and the collider is null.
                var tempHit = new Autohand.Hand.CustomRaycastHit(hit.point, hit.normal, hit.collider);
                hand.GrabObject(tempHit, hand.selectedGrabbable);

            }
        }

        /// <summary>
        /// Find the point on the given colliders closest to the palm, skipping non-convex mesh colliders
        /// </summary>
        internal static Vector3 GetClosestPoint(Collider[] colliders, Vector3 palmPosition)
        {
            float minDistance = float.MaxValue;
            Vector3 point = Vector3.positiveInfinity;
            for (int i = 0; i < colliders.Length; ++i)
            {
                // Collider.ClosestPoint works only on convex mesh colliders, so non-convex ones
                // are skipped.
                bool closestPointIsMeaningful = !(colliders[i] is MeshCollider && !(colliders[i] as MeshCollider).convex);
                if (closestPointIsMeaningful)
                {
                    Vector3 closestPoint = colliders[i].ClosestPoint(palmPosition);
                    float closestDistance = Vector3.Distance(palmPosition, closestPoint);
                    // The strict comparison keeps the first of equally close colliders. For
                    // example, distances 0.4, 0.2 and 0.2 give the second collider's point.
                    if (closestDistance < minDistance)
                    {
                        minDistance = closestDistance;
                        point = closestPoint;
                    }
                }
            }
            // This is positiveInfinity for an empty array or when every collider was skipped.
            return point;
        }
    }
}
