/*
 * Creates the preload scene's objects: an object named "Canvas" with a child "Loading" carrying
 * PreLoad.
 */
using UnityEngine;

namespace Host
{
    public static class PreLoadScene
    {
        public static void Build()
        {
            var canvas = new GameObject("Canvas");
            // PreLoad is added as the object is created.
            var loading = new GameObject("Loading", typeof(PreLoad));
            loading.transform.SetParent(canvas.transform);
        }
    }
}
