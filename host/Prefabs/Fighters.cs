using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The fight's prefabs. The fighter (the managers' actorPref, "host/battle/prefab/Fighter") carries the fight components; the
    /// character model under it comes from "Prefabs/Game/Actor/&lt;body or enemy id&gt;", with the hats and pants it wears
    /// ("Prefabs/Game/Avatar/Head|Pants/&lt;model id&gt;"). Beside them: the pop-up widgets the fight's
    /// pools spawn, the stages of the "scene" bundle, the effects of the "effect" bundle and the emotes (Prefabs/Game/Effect).
    /// </summary>
    public static partial class Prefabs
    {
        /// <summary>The project's user layer of the fighters: their skills raycast on it.</summary>
        public const int ObstacleLayer = 8;

        public const string FighterPath = "host/battle/prefab/Fighter";
        public const string PopUpValuePath = "host/battle/prefab/PopUpValue";
        public const string SkillBIconPath = "host/battle/prefab/SkillBIcon";
        public const string BuffPath = "host/battle/prefab/Buff";

        static void RegisterFighters()
        {
            LayerMask.Define(ObstacleLayer, "Obstacle");
            AssetRegistry.RegisterPrefab(FighterPath, _ => Fighter());
            AssetRegistry.RegisterPrefab("Prefabs/Game/Actor/", SumoModel);
            AssetRegistry.RegisterPrefab("Prefabs/Game/Avatar/Head/", Hat);
            AssetRegistry.RegisterPrefab("Prefabs/Game/Avatar/Pants/", Pants);
            AssetRegistry.RegisterPrefab(PopUpValuePath, _ => PopUpValue());
            AssetRegistry.RegisterPrefab("Prefabs/Game/PopUpEffect/PopUpText", _ => PopUpText());
            AssetRegistry.RegisterPrefab(SkillBIconPath, _ => SkillBIcon());
            AssetRegistry.RegisterPrefab(BuffPath, _ => Buff());
            AssetRegistry.RegisterPrefab("bundle:scene/", Stage);
            AssetRegistry.RegisterPrefab("bundle:effect/", Effect);
            AssetRegistry.RegisterPrefab("Prefabs/Game/Effect/", Effect);
        }

        /// <summary>
        /// A fighter: tagged "Player" (an enemy's ActorAI retags it), on the Obstacle layer, a capsule body 2.8 high whose centre is
        /// the fighter's position, upright and slowed by drag. Its parts wait switched off until Ready; the trigger field
        /// ("View Visualisation" with its "pivot") waits hidden.
        /// </summary>
        static GameObject Fighter()
        {
            var go = new GameObject("Fighter") { tag = "Player", layer = ObstacleLayer };
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.mass = 1f;
            body.drag = 3f;
            body.constraints = RigidbodyConstraints.FreezeRotation;
            CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
            capsule.radius = 0.7f;
            capsule.height = 2.8f;

            PlayerControl control = go.AddComponent<PlayerControl>();
            go.AddComponent<PlayerData>();
            go.AddComponent<PlayerAnim>();
            go.AddComponent<PlayerHpNRage>().enabled = false;
            go.AddComponent<PlayerMovement>().enabled = false;
            PlayerSkill skill = go.AddComponent<PlayerSkill>();
            skill.layerMask = 1 << ObstacleLayer;
            skill.enabled = false;
            PopUpState popUp = go.AddComponent<PopUpState>();
            popUp.popUpValuePref = Resources.Load<GameObject>(PopUpValuePath);
            popUp.enabled = false;
            go.AddComponent<DynamicBone>().enabled = false;

            var field = new GameObject("View Visualisation");
            field.transform.SetParent(go.transform, false);
            control.fieldOfTrigger = field.AddComponent<FieldOfTrigger>();
            field.AddComponent<MeshFilter>();
            field.AddComponent<MeshRenderer>();
            var pivot = new GameObject("pivot");
            pivot.transform.SetParent(field.transform, false);
            control.fieldOfTrigger.pivot = pivot.transform;
            field.SetActive(false);
            return go;
        }

        /// <summary>
        /// A character model: its Animator, a skinned body (material 0 the stripe, 1 the face), the bones ("Bip01", child 1, the
        /// jelly root; the head with its three own children) and the eight effect pivots (SetActorPivot).
        /// </summary>
        static GameObject SumoModel(string path)
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            go.AddComponent<Animator>();
            var mesh = new GameObject("body");
            mesh.transform.SetParent(go.transform, false);
            mesh.AddComponent<SkinnedMeshRenderer>().materials = new[] { new Material((Shader)null) { name = "stripe" }, new Material((Shader)null) { name = "face" } };

            Transform bone = go.transform;
            foreach (string name in new[] { "Bip01", "Spine", "Chest", "Neck", "Head" })
            {
                var b = new GameObject(name);
                b.transform.SetParent(bone, false);
                b.transform.localPosition = name == "Bip01" ? new Vector3(0, 0.8f, 0) : new Vector3(0, 0.15f, 0);
                bone = b.transform;
            }
            foreach (string name in new[] { "HeadNub", "EyeL", "EyeR" })
                new GameObject(name).transform.SetParent(bone, false);

            var pivots = new List<Transform>();
            float[] heights = { 0.8f, 1.6f, 1.2f, 0.8f, 0.8f, 0.4f, 0f, 0f };
            for (int i = 0; i < heights.Length; i++)
            {
                var p = new GameObject("pivot_" + i);
                p.transform.SetParent(go.transform, false);
                p.transform.localPosition = new Vector3(0, heights[i], i == 3 ? 0.5f : 0f);
                pivots.Add(p.transform);
            }
            go.AddComponent<SetActorPivot>().piovts = pivots;
            return go;
        }

        /// <summary>A hat (Prefabs/Game/Avatar/Head/&lt;model id&gt;), worn under the head bone.</summary>
        static GameObject Hat(string path)
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            return go;
        }

        /// <summary>
        /// Pants (Prefabs/Game/Avatar/Pants/&lt;model id&gt;, e.g. b1_all_p_01): a skinned mesh named after the model id, bound to
        /// bones named as the model's, which the avatar code rebinds to the wearer's.
        /// </summary>
        static GameObject Pants(string path)
        {
            string id = path.Substring(path.LastIndexOf('/') + 1);
            var go = new GameObject(id);
            var mesh = new GameObject(id);
            mesh.transform.SetParent(go.transform, false);
            SkinnedMeshRenderer pants = mesh.AddComponent<SkinnedMeshRenderer>();
            var bones = new List<Transform>();
            Transform parent = go.transform;
            foreach (string name in new[] { "Bip01", "Spine" })
            {
                var b = new GameObject(name);
                b.transform.SetParent(parent, false);
                bones.Add(parent = b.transform);
            }
            pants.bones = bones.ToArray();
            pants.sharedMesh = new Mesh { name = id };
            pants.sharedMaterials = new[] { new Material((Shader)null) { name = id } };
            return go;
        }

        /// <summary>The value pop-up of the "PopUpValue" pool (PopUpState).</summary>
        static GameObject PopUpValue()
        {
            var go = new GameObject("PopUpValue");
            PopUpValueUI ui = go.AddComponent<PopUpValueUI>();
            ui.rect = go.GetComponent<RectTransform>();
            var text = new GameObject("tx_Text");
            text.transform.SetParent(go.transform, false);
            ui.tx_Text = text.AddComponent<TextMeshProUGUI>();
            return go;
        }

        /// <summary>The floating text of the "PopUpText" pool (FloatingTextController), whose clip ends by sending it back to the pool
        /// (FloatingText.RecycleFloatingText).</summary>
        static GameObject PopUpText()
        {
            var go = new GameObject("PopUpText");
            FloatingText text = go.AddComponent<FloatingText>();
            text.animator = go.AddComponent<Animator>();
            text.animator.runtimeAnimatorController = new RuntimeAnimatorController { name = "PopUpText" };
            text.animator.runtimeAnimatorController.events.Add(new AnimationEvent { stateName = "Idle", time = 1f, functionName = "RecycleFloatingText" });
            return go;
        }

        /// <summary>A B-skill icon of the "SkillBIcon" pool (FightUI).</summary>
        static GameObject SkillBIcon()
        {
            var go = new GameObject("SkillBIcon");
            go.AddComponent<Image>();
            SkillBIcon icon = go.AddComponent<SkillBIcon>();
            icon.layout = go.AddComponent<LayoutElement>();
            return go;
        }

        /// <summary>A buff icon of the "LocalBuffUI" and "TargetBuffUI" pools (HUDUI).</summary>
        static GameObject Buff()
        {
            var go = new GameObject("Buff");
            go.AddComponent<BuffUI>().img_Buff = go.AddComponent<Image>();
            return go;
        }

        /// <summary>A stage of the "scene" bundle: the arena's scenery, named after its stage id.</summary>
        static GameObject Stage(string path)
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            new GameObject("Dohyo").transform.SetParent(go.transform, false);
            return go;
        }

        /// <summary>An effect (a skill's, by its _effect id, or an emote): a particle system.</summary>
        static GameObject Effect(string path)
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            go.AddComponent<ParticleSystem>();
            return go;
        }
    }
}
