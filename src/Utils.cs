using UnityEngine;

namespace Legent
{
    public static class Utils
    {
        /// <summary>
        /// Get the top-level object above the given object, the object itself when it has no parent
        /// </summary>
        public static GameObject GetRootObject(GameObject obj)
        {
            return obj.transform.root.gameObject;
        }
    }
}
