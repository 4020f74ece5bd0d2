using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>The sumo models (Resources "Prefabs/Game/Actor/&lt;body id&gt;"): an animator, the effect pivots, the body mesh with
        /// its stripe (material 0) and face (material 1), and the bones down to the head, where a hat goes.</summary>
        static void RegisterActors()
        {
            AssetRegistry.RegisterPrefab("Prefabs/Game/Actor/", path => ActorModel(path.Substring(path.LastIndexOf('/') + 1)));
        }

        static GameObject ActorModel(string bodyId)
        {
            var go = new GameObject(bodyId);
            go.AddComponent<Animator>();
            SkinnedMeshRenderer body = Child<SkinnedMeshRenderer>(go, "Body");
            body.sharedMaterials = new[] { new Material { name = "Stripe" }, new Material { name = "Face" } };
            Transform bone = Child<Transform>(go, "Bip01");
            foreach (string name in new[] { "Spine", "Chest", "Neck", "Head" })
                bone = Child<Transform>(bone.gameObject, name);
            SetActorPivot pivots = go.AddComponent<SetActorPivot>();
            pivots.piovts = new System.Collections.Generic.List<Transform> { go.transform, bone };
            return go;
        }
    }
}
