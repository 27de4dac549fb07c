using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Legent
{
    /// <summary>
    /// Carried by doors and drawers; the scene gives it their handles
    /// </summary>
    public class Open : MonoBehaviour
    {
        public List<Transform> handles = new List<Transform>();

        /// <summary>
        /// Pick the handle nearest the hand
        /// </summary>
        /// <param name="handPosition">The current position of the hand</param>
        /// <returns>The position of the nearest handle and the handle itself</returns>
        public (Vector3, Transform) GetHandlePosition(Vector3 handPosition)
        {
            Transform handle = handles.OrderBy(h => Vector3.Distance(h.position, handPosition)).First();
            return (handle.position, handle);
        }
    }
}
