/*
 * Drives SimpleHandMotion as a host frame loop would, setting the static Time.deltaTime and
 * calling UpdateTarget until Finished, then checks the target transform. The tests cover a
 * straight move lasting half the square root of its length, an arc whose middle point Init places,
 * and a path that shares its time among segments by length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Legent.Tests.TestScene;

namespace Legent.Tests
{
    public class MotionTests
    {
        static Transform At(float x, float y, float z) => Make("Point", V(x, y, z)).transform;

        // The host's frame loop: frames of deltaTime until the motion has finished.
        static int Run(SimpleHandMotion motion, float deltaTime)
        {
            Time.deltaTime = deltaTime;
            int frames = 0;
            // The 1000-frame cap turns a motion that never finishes into a failed count instead of
            // a hang.
            while (!motion.Finished() && frames < 1000)
            {
                motion.UpdateTarget();
                frames++;
            }
            return frames;
        }

        [Fact]
        public void LineEndsOnTheEndAfterHalfTheRootOfItsLength()
        {
            Transform start = At(0, 0, 0), end = At(4, 0, 0), target = At(9, 9, 9);
            end.rotation = Quaternion.AngleAxis(90, V(0, 1, 0));
            var motion = new SimpleHandMotion();
            // Neither startIsBody nor forceUseMiddle is set, so the move is a straight line; the
            // target jumps to the start at once and midpointCrossed is already true.
            motion.Init(start, At(0, 0, 0), end, target, startIsBody: false);
            Near(V(0, 0, 0), target.position);
            Assert.True(motion.midpointCrossed());

            // Length 4 gives half of the square root of 4, which is 1 second; at 0.125 per frame
            // that is 8 frames.
            Assert.Equal(8, Run(motion, 0.125f));
            Near(V(4, 0, 0), target.position);
            Assert.Equal(0f, motion.DistanceToEnd());
            Assert.True(Quaternion.Angle(end.rotation, target.rotation) < 0.01f);
        }

        [Fact]
        public void ArcsPlaceTheMiddleAsTheCommentsSayAndTheHandFollowsTheCurve()
        {
            // From the body to a higher end: above the start, 0.2 over the end.
            Transform start = At(0, 0, 0), middle = At(9, 9, 9), end = At(1, 1, 0), target = At(0, 0, 0);
            var motion = new SimpleHandMotion();
            motion.Init(start, middle, end, target, startIsBody: true);
            Near(V(0, 1.2f, 0), middle.position);

            // The duration follows the length of the control polygon.
            float total = (float)Math.Sqrt(1.2f + Vector3.Distance(middle.position, end.position)) * 0.5f;
            Time.deltaTime = total / 4;
            motion.UpdateTarget();
            Assert.False(motion.midpointCrossed());
            motion.UpdateTarget();
            // At t = 0.5 a quadratic Bezier curve weighs start, middle and end 1/4, 1/2 and 1/4.
            Near(0.25f * start.position + 0.5f * middle.position + 0.25f * end.position, target.position);
            motion.UpdateTarget();
            Assert.True(motion.midpointCrossed());

            // Forced: above the end, 0.2 over the higher endpoint.
            motion.Init(At(0, 1, 0), middle, At(1, 0.8f, 1), target, startIsBody: false, forceUseMiddle: true);
            // Forced, the middle takes the end's x and z, with y = max(1, 0.8) + 0.2.
            Near(V(1, 1.2f, 1), middle.position);
        }

        [Fact]
        public void PathSpendsTimeOnEachSegmentByItsLength()
        {
            var points = new List<Vector3> { V(0, 0, 0), V(1, 0, 0), V(4, 0, 0) };
            Transform end = At(4, 0, 0), target = At(9, 9, 9);
            var motion = new SimpleHandMotion();
            motion.InitPath(points, At(0, 0, 0), end, target);
            Time.deltaTime = 0.125f;
            motion.UpdateTarget();
            motion.UpdateTarget();
            // Segments of 1 and 3 share the 1 second of a length-4 move, so the first one takes
            // 0.25 seconds, two frames.
            Near(V(1, 0, 0), target.position);
            Assert.False(motion.midpointCrossed());
            motion.UpdateTarget();
            Near(V(1.5f, 0, 0), target.position);
            // midpointCrossed turns true only once the hand is past (1, 0, 0), the second point,
            // though that is a quarter of the distance.
            Assert.True(motion.midpointCrossed());

            Assert.Equal(5, Run(motion, 0.125f));
            Near(V(4, 0, 0), target.position);

            motion.InitPath(new List<Vector3> { V(0, 0, 0), V(1, 0, 0) }, At(0, 0, 0), end, target);
            Assert.True(motion.midpointCrossed());
        }
    }
}
