using UnityEngine;
using UnityEngine.Networking;

namespace Host
{
    /// <summary>The arena's network prefabs: "LocalNet/NetPlayer", the networked fighter the arena spawns for each player, and
    /// "LocalNet/Point", the arena point SpawnArena spawns for each pair (its match group and its ring).</summary>
    public static partial class Prefabs
    {
        static void RegisterNet()
        {
            AssetRegistry.RegisterPrefab("LocalNet/NetPlayer", path => NetPlayer());
            AssetRegistry.RegisterPrefab("LocalNet/Point", path => Point());
        }

        static GameObject NetPlayer()
        {
            var go = new GameObject("NetPlayer") { tag = "Player" };
            go.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
            // Hidden from the other players until MSFServerManager.Ready places the pair.
            var checker = go.AddComponent<NetworkProximityChecker>();
            checker.visRange = 1;
            checker.forceHidden = true;
            var controller = go.AddComponent<NetPlayerController>();
            var setup = go.AddComponent<NetPlayerSetup>();
            var movement = go.AddComponent<NetPlayerMovement>();
            var skills = go.AddComponent<NetPlayerSkills>();
            var anim = go.AddComponent<NetPlayerAnim>();
            var combo = go.AddComponent<NetASkillCombo>();
            go.AddComponent<PlayerHpNRage>();
            go.AddComponent<PopUpState>().popUpValuePref = Resources.Load<GameObject>(PopUpValuePath);
            // The jelly effect's bones of the model (BattleSetup.InstantiateActor), off until the setting asks for it.
            go.AddComponent<DynamicBone>().enabled = false;
            anim.animator = go.AddComponent<Animator>();
            var rigid = go.AddComponent<Rigidbody>();
            rigid.mass = 1f;
            rigid.constraints = RigidbodyConstraints.FreezeRotation;
            var body = go.AddComponent<CapsuleCollider>();
            body.radius = 0.8f;
            body.height = 2.5f;
            body.center = new Vector3(0f, 1.25f, 0f);

            movement.playerControl = controller;
            skills.playerControl = controller;
            combo.playerControl = controller;
            // Movement, skills and combo start with the match (MSFServerManager.Ready, EnableControl).
            movement.enabled = false;
            skills.enabled = false;
            combo.enabled = false;

            var field = new GameObject("View Visualisation");
            field.transform.SetParent(go.transform, false);
            controller.fieldOfTrigger = field.AddComponent<FieldOfTrigger>();
            field.SetActive(false);
            return go;
        }

        static GameObject Point()
        {
            var go = new GameObject("Point");
            var point = go.AddComponent<ArenaPoint>();
            var group = go.AddComponent<MSFGroup>();
            point.msfGroup = group;
            group.point = point;

            // The ground the pair stands on, and the ring: leaving its trigger is a ring-out.
            var ground = new GameObject("Ground");
            ground.transform.SetParent(go.transform, false);
            ground.transform.localPosition = new Vector3(0f, -0.5f, 0f);
            ground.AddComponent<BoxCollider>().size = new Vector3(30f, 1f, 30f);

            var ring = new GameObject("Ring") { tag = "Ring" };
            ring.transform.SetParent(go.transform, false);
            var ringCollider = ring.AddComponent<SphereCollider>();
            ringCollider.radius = 5f;
            ringCollider.isTrigger = true;
            var detector = ring.AddComponent<RingDetector>();
            detector.msfGroup = group;
            group.detector = detector;
            group.ringCollider = ringCollider;
            return go;
        }
    }
}
