using UnityEngine;
using System.Collections.Generic;
using System;

namespace Legent
{
    /// <summary>
    /// Simple class for the animation of the hand motion moving to an object's holding point
    /// </summary>
    public class SimpleHandMotion
    {
        // "Schelling points" for the motion. start->middle->end. Note: middle should NOT be at the same height as  start.
        Transform start;
        Transform middle;
        Transform end;
        float TOTAL_TIME = 0.25f;           // Total time to move from start to end.

        float handMovingSpeed;              // The moving speed of the hand
        float handRotatingSpeed;            // The rotating speed of the hand

        // Alternative to waypoint: A path comprising multiple points. If points is non-null, ignore middle.
        List<Vector3> points = null;
        // What percentage of the path is covered when hitting each point along the way.
        List<float> pointProgress = null;
        int pointIndex = 0;

        Transform target;                   // Object being moved along the path
        float elapsedTime;                  // Time since beginning movement
        bool isMotionFinish;                // Whether has finished

        /// <summary>
        /// Initialize necessary parameters for the motion
        /// </summary>
        /// <param name="_start">The beginning of the motion</param>
        /// <param name="_middle">The pivot of the motion</param>
        /// <param name="_end">The end of the motion</param>
        /// <param name="_target">The target transform, e.g. the transform of the bone to be moved</param>
        /// <param name="startIsBody">If the initial hand position is near the body</param>
        /// <param name="forceUseMiddle">Force the middle logic (used for open/close containers)</param>
        public void Init(Transform _start, Transform _middle, Transform _end, Transform _target, bool startIsBody, bool forceUseMiddle = false)
        {
            start = _start;
            middle = _middle;
            end = _end;
            
            float heightBonus = 0.2f; // Bonus for middle height.

            // This writes into the caller's middle Transform. Setting middle to null below only
            // drops this class's reference.
            if (forceUseMiddle)
            {
                // Control point sits above the end, 0.2 above the higher endpoint, so the hand
                // comes down onto the handle. Start y 1.0 and end y 0.8 give middle y 1.2.
                middle.position = new Vector3(end.position.x,
                                              Mathf.Max(start.position.y, end.position.y) + heightBonus,
                                              end.position.z);
            }
            else
            {
                if (startIsBody)
                {
                    // From the body, an arc is used only when the end is higher: the hand rises
                    // above the start first, then reaches out.
                    if (end.position.y > start.position.y)
                        middle.position = new Vector3(start.position.x, end.position.y + heightBonus, start.position.z);
                    else
                        middle = null;
                }
                else
                {
                    // Away from the body, an arc is used only when the end is lower: the hand
                    // travels over at start height plus 0.2, then drops.
                    if (end.position.y < start.position.y)
                        middle.position = new Vector3(end.position.x, start.position.y + heightBonus, end.position.z);
                    else
                        middle = null;
                }
            }

            target = _target;
            elapsedTime = 0f;
            isMotionFinish = false;
            
            float distance;
            // With a control point this is the length of the control polygon, which is never
            // shorter than the curve itself.
            if (middle == null)
                distance = Vector3.Distance(start.position, end.position);
            else
                distance = Vector3.Distance(start.position, middle.position) + Vector3.Distance(middle.position, end.position);

            // Duration grows with the square root of path length: 0.25 m takes 0.25 s, 1 m takes
            // 0.5 s, 4 m takes 1 s.
            TOTAL_TIME = (float) Math.Sqrt(distance) * 0.5f;

            // Speed of hand movement and rotation
            float angleInterval = Quaternion.Angle(start.rotation, end.rotation);
            handMovingSpeed = distance / TOTAL_TIME;
            // Rotation speed is set so RotateTowards covers the whole start-to-end angle in
            // TOTAL_TIME.
            handRotatingSpeed = angleInterval / TOTAL_TIME;

            // The target is snapped to the start so that the first update moves away from it.
            target.position = _start.position;
            target.rotation = _start.rotation;

            // A null points list selects curve or straight-line mode in GetPosition and
            // midpointCrossed.
            points = null;
        }

        public void InitPath(List<Vector3> p, Transform _start, Transform _end, Transform _target)
        {
            // Omits middle and heightBonus.
            start = _start;
            end = _end;
            // The path's first and last points need not match start and end. Position follows the
            // points and jumps to end only at progress 1.
            points = p;
            pointIndex = 0;
            target = _target;
            elapsedTime = 0f;
            isMotionFinish = false;

            float totalDistance = 0;
            var lengths = new List<float>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                lengths.Add(Vector3.Distance(points[i], points[i + 1]));
                totalDistance += lengths[i];
            }
            // pointProgress[i] is how much progress of the animation will be complete upon reaching point[i].
            pointProgress = new List<float>();
            float runningProgress = 0;
            for (int i = 0; i < points.Count - 1; i++)
            {
                pointProgress.Add(runningProgress);
                // Each entry is a fraction of the total distance, so speed stays even across
                // segments. Lengths 1 and 3 give pointProgress [0, 0.25, 1].
                runningProgress += lengths[i] / totalDistance;
            }
            // The last entry is set to exactly 1 rather than summed, so float rounding cannot
            // leave it below 1.
            pointProgress.Add(1f);

            TOTAL_TIME = (float) Math.Sqrt(totalDistance) * 0.5f;

            float angle = Quaternion.Angle(start.rotation, end.rotation);
            handMovingSpeed = totalDistance / TOTAL_TIME;
            handRotatingSpeed = angle / TOTAL_TIME;

            target.position = _start.position;
            target.rotation = _start.rotation;
        }


        /// <summary>
        /// Get the current motion state, if has finished
        /// </summary>
        public bool Finished()
        {
            return isMotionFinish;
        }

        public bool midpointCrossed()
        {
            float progress = elapsedTime / TOTAL_TIME;
            if (points != null)
            {
                // Two or fewer points have no interior waypoint, so the midpoint counts as already
                // crossed.
                if (points.Count <= 2) return true;
                // Crossed once the motion passes the second-to-last point, which is the start of
                // the final segment.
                return progress > pointProgress[points.Count - 2];
            }
            else
            {
                // A straight-line motion has no midpoint and counts as crossed from the start.
                return progress > 0.5f || middle == null;
            }
        }

        /// <summary>
        /// Update the target transform
        /// </summary>
        public void UpdateTarget()
        {
            if (points != null)
            {
                if (Finished()) return;

                elapsedTime += Time.deltaTime;
                float progress = elapsedTime / TOTAL_TIME;
                // Progress is clamped so the final frame lands exactly on the end position and
                // marks the motion finished.
                if (progress >= 1f)
                {
                    progress = 1f;
                    isMotionFinish = true;
                }

                // Calculate current position using the calculated overall progress and the progress threshold list.
                var position = GetPosition(progress);

                // Lerp rotation
                var rotation = Quaternion.RotateTowards(target.rotation, end.rotation, handRotatingSpeed * Time.deltaTime);

                target.position = position;
                target.rotation = rotation;
            }
            else
            {
                if (Finished()) return;

                elapsedTime += Time.deltaTime;
                float progress = elapsedTime / TOTAL_TIME;
                if (progress >= 1f)
                {
                    progress = 1f;
                    isMotionFinish = true;
                }

                // the real-time position according to the calculated overall progress.
                var position = GetPosition(progress);

                var rotation = Quaternion.RotateTowards(target.rotation, end.rotation, handRotatingSpeed * Time.deltaTime);

                target.position = position;
                target.rotation = rotation;
            }
        }


        /// <summary>
        /// Get the current distance between target and end position, can used to judge if has finished the motion
        /// </summary>
        /// <returns>Return the current distance</returns>
        public float DistanceToEnd()
        {
            // This is measured from the target's actual position, not from elapsed time.
            return Vector3.Distance(target.position, end.position);
        }

        /// <summary>
        /// Calculate a moving point along the path or a quadratic polynomial
        /// </summary>
        /// <param name="progress">0 to 1 the current progress of the whole motion</param>
        /// <returns>Return the current position of target</returns>
        private Vector3 GetPosition(float progress) {
            if (points != null)
            {
                // pointIndex only increases and is reset only by InitPath. This relies on progress
                // never decreasing between calls.
                if (progress >= 1f || pointIndex >= points.Count - 1) return end.position;
                
                // This loop stops because the last entry is 1 and progress is below 1 here.
                while (progress >= pointProgress[pointIndex + 1])
                {
                    pointIndex++;
                }
                // After the loop, pointProgress[i] <= progress < pointProgress[i+1]. The divisor
                // is positive and the segment fraction lies in [0, 1).
                return Vector3.Lerp(points[pointIndex], points[pointIndex + 1], (progress - pointProgress[pointIndex]) / (pointProgress[pointIndex + 1] - pointProgress[pointIndex]));
            } else
            {
                if (middle != null)
                {
                    return CalculateBezierPoint(progress, start.position, middle.position, end.position);
                } else
                {
                    return (1f - progress) * start.position + progress * end.position;
                }
            }
        }


        /// <summary>
        /// Calculate a moving point along a quadratic polynomial
        /// </summary>
        /// <param name="t">0 to 1 the current progress of the whole motion</param>
        /// <param name="p0">The origin position of target</param>
        /// <param name="p1">The pivot position of target</param>
        /// <param name="p2">The end position of target</param>
        /// <returns>Return a point on the curve from p0 to p2 as the current position of target</returns>
        private Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            // Quadratic Bezier. At t = 0.5 the weights are 0.25, 0.5 and 0.25, so the curve bends
            // toward p1 but does not pass through it.
            return Mathf.Pow(1 - t, 2) * p0 + 2 * (1 - t) * t * p1 + Mathf.Pow(t, 2) * p2;
        }
    }
}
