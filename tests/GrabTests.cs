/*
 * Checks how AutoHandGrab.Grab chooses what a hand holds and where it touches. Given a hit, Grab
 * takes the selected Grabbable unless the hand already holds one. Given null, it casts its own ray
 * from the palm to the target and keeps the nearest non-trigger collider of the target that is off
 * the hand's layers. It also leaves RAY START, RAY END and RAY LINE objects, replacing earlier
 * ones. A door is aimed at its handle nearer the hand but hit on its own collider.
 */
using System.Linq;
using Autohand;
using UnityEngine;
using Xunit;
using static Legent.Tests.TestScene;

namespace Legent.Tests
{
    public class GrabTests
    {
        const int HandLayer = 8;

        // Each test starts from an empty scene, so no ray sees another test's colliders.
        public GrabTests()
        {
            foreach (var t in Object.FindObjectsOfType<Transform>())
                Object.Destroy(t.gameObject);
        }

        /// <summary>
        /// The palm is the hand's own transform, and the hand sits on HandLayer, which handLayers
        /// masks, so rays start at the hand and pass over hand-layer colliders.
        /// </summary>
        static Hand MakeHand(Vector3 palm, Grabbable selected)
        {
            var hand = Make("Hand", palm).AddComponent<Hand>();
            hand.gameObject.layer = HandLayer;
            hand.handLayers = 1 << HandLayer;
            hand.palmTransform = hand.transform;
            hand.selectedGrabbable = selected;
            return hand;
        }

        static Collider Box(string name, Vector3 position, Transform parent) => Make(name, position, parent).AddComponent<BoxCollider>();

        [Fact]
        public void GrabWithTheCallersHitHoldsTheSelectedObjectUnlessTheHandHoldsOne()
        {
            var cup = Make("Cup", V(1, 0, 0)).AddComponent<Grabbable>();
            var hit = new Hand.CustomRaycastHit(V(0.9f, 0, 0), V(-1, 0, 0), cup.gameObject.AddComponent<BoxCollider>());
            var hand = MakeHand(V(0, 0, 0), cup);
            AutoHandGrab.Grab(hand, hit);
            Assert.Same(cup, hand.holdingObj);
            // The caller's hit is kept as the very same object, not rebuilt.
            Assert.Same(hit, hand.grabHit);

            var busy = MakeHand(V(0, 0, 0), cup);
            var held = Make("Held", V(0, 0, 0)).AddComponent<Grabbable>();
            busy.holdingObj = held;
            // A hand that already holds something keeps it and gets no grabHit at all.
            AutoHandGrab.Grab(busy, hit);
            Assert.Same(held, busy.holdingObj);
            Assert.Null(busy.grabHit);
        }

        [Fact]
        public void GrabByRayTakesTheTargetsNearestColliderAndDrawsTheRay()
        {
            var cup = Make("Cup", V(3, 0, 0)).AddComponent<Grabbable>();
            Make("MeshCenter", V(3, 0, 0), cup.transform);
            Box("Far side", V(4, 0, 0), cup.transform);
            var body = Box("Body", V(3, 0, 0), cup.transform);
            // Between hand and body lie, in order, a wall outside the cup, a trigger and a
            // hand-layer finger, and each is passed over; the Far side behind the body loses to
            // the nearer body.
            Box("Wall", V(1.5f, 0, 0), null);
            Box("Grab zone", V(2, 0, 0), cup.transform).isTrigger = true;
            Box("Finger", V(2.5f, 0, 0), cup.transform).gameObject.layer = HandLayer;
            var hand = MakeHand(V(0, 0, 0), cup);
            // Skip(before) picks out the objects Grab adds, which relies on FindObjectsOfType
            // listing objects in creation order.
            int before = Object.FindObjectsOfType<Transform>().Length;

            AutoHandGrab.Grab(hand, null);

            Assert.Same(cup, hand.holdingObj);
            Assert.Same(body, hand.grabHit.collider);
            Near(V(2.9f, 0, 0), hand.grabHit.point);
            Near(V(-1, 0, 0), hand.grabHit.normal);
            var added = Object.FindObjectsOfType<Transform>().Skip(before).ToArray();
            Assert.Equal(new[] { "RAY START", "RAY END", "RAY LINE" }, added.Select(t => t.gameObject.name));
            Near(V(3, 0, 0), added[1].position);
            var line = added[2].GetComponent<LineRenderer>();
            Near(V(0, 0, 0), line.GetPosition(0));
            Near(V(30, 0, 0), line.GetPosition(1));

            // Nothing of the target on the ray but a trigger: nothing is held.
            var plate = Make("Plate", V(0, 3, 0)).AddComponent<Grabbable>();
            Make("MeshCenter", V(0, 3, 0), plate.transform);
            Box("Plate zone", V(0, 3, 0), plate.transform).isTrigger = true;
            var empty = MakeHand(V(0, 0, 0), plate);
            AutoHandGrab.Grab(empty, null);
            Assert.Null(empty.holdingObj);
            // The second ray replaced the first one's debug objects.
            Assert.Equal(3, Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name.StartsWith("RAY ")));
        }

        [Fact]
        public void GrabDoorAtItsOwnColliderAimingAtTheHandleNearerTheHand()
        {
            var door = Make("Door", V(0, 1, 2));
            door.transform.localScale = V(1, 2, 0.1f);
            var panel = door.AddComponent<BoxCollider>();
            var grabbable = door.AddComponent<Grabbable>();
            grabbable.isDoorOrDrawer = true;
            var open = door.AddComponent<Open>();
            open.handles.Add(Box("Left handle", V(-0.4f, 1, 1.9f), door.transform).transform);
            open.handles.Add(Box("Right handle", V(0.4f, 1, 1.9f), door.transform).transform);
            // The hand at x = -0.4 is nearer the left handle, so the ray aims there. The hit still
            // lands on the panel's front face at z = 1.95 rather than on the handle in front of
            // it, since a door is grabbed at its own collider.
            var hand = MakeHand(V(-0.4f, 1, 0), grabbable);

            AutoHandGrab.Grab(hand, null);
            Assert.Same(grabbable, hand.holdingObj);
            Assert.Same(panel, hand.grabHit.collider);
            Near(V(-0.4f, 1, 1.95f), hand.grabHit.point);

            // Cleared first, because Grab leaves a hand that holds something unchanged.
            hand.holdingObj = null;
            hand.transform.position = V(0.4f, 1, 0);
            AutoHandGrab.Grab(hand, null);
            Assert.Same(panel, hand.grabHit.collider);
            Near(V(0.4f, 1, 1.95f), hand.grabHit.point);
        }
    }
}
