using UnityEngine;
using Xunit;

// The stand-in's scene is shared by the whole run, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Legent.Tests
{
    static class TestScene
    {
        public static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

        public static GameObject Make(string name, Vector3 position, Transform parent = null)
        {
            var obj = new GameObject(name);
            obj.transform.position = position;
            obj.transform.localScale = V(0.2f, 0.2f, 0.2f);
            obj.transform.parent = parent;
            return obj;
        }

        public static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"expected {expected}, got {actual}");
    }
}
