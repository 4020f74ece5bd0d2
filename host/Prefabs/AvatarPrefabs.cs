using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>The avatar parts AvatarManager puts on a sumo model (the face and stripe parts are textures, art placeholders):
        /// a hat (Resources "Prefabs/Game/Avatar/Head/&lt;model id&gt;"), set under the head bone, and a mawashi
        /// ("Prefabs/Game/Avatar/Pants/&lt;model id&gt;"), whose skinned mesh, named after the model id, is bound to the model's bones.</summary>
        static void RegisterAvatars()
        {
            AssetRegistry.RegisterPrefab("Prefabs/Game/Avatar/Head/", path => new GameObject(path.Substring(path.LastIndexOf('/') + 1)));
            AssetRegistry.RegisterPrefab("Prefabs/Game/Avatar/Pants/", path => Pants(path.Substring(path.LastIndexOf('/') + 1)));
        }

        static GameObject Pants(string modelId)
        {
            var go = new GameObject(modelId);
            Transform bone = Child<Transform>(go, "Bip01");
            SkinnedMeshRenderer mesh = Child<SkinnedMeshRenderer>(go, modelId);
            mesh.sharedMesh = new Mesh { name = modelId };
            mesh.sharedMaterials = new[] { new Material { name = modelId } };
            mesh.bones = new[] { bone, Child<Transform>(bone.gameObject, "Spine") };
            return go;
        }
    }
}
