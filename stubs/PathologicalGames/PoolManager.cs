// Stand-in for the PathologicalGames pooling library: PoolManager.Pools (the pools by name) and SpawnPool, the MonoBehaviour the host
// puts in a scene with its prefabs (PrefabPool entries, as the editor sets them). Spawn re-activates a despawned instance of the prefab,
// or instantiates a new one, under the given parent (else under the pool); Despawn deactivates it and returns it under the pool.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>The live pools by name.</summary>
    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                if (!TryGetValue(poolName, out SpawnPool pool)) throw new KeyNotFoundException("A pool with the name '" + poolName + "' does not exist");
                return pool;
            }
        }
        public bool ContainsKey(string poolName) => TryGetValue(poolName, out _);
        public bool TryGetValue(string poolName, out SpawnPool spawnPool)
        {
            if (poolName != null && pools.TryGetValue(poolName, out spawnPool) && spawnPool != null) return true;
            spawnPool = null;
            return false;
        }
        public int Count => pools.Values.Count(p => p != null);

        /// <summary>Makes a new pool on a new object of that name.</summary>
        public SpawnPool Create(string poolName)
        {
            var go = new GameObject(poolName + "Pool");
            SpawnPool pool = go.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            Add(pool);
            return pool;
        }

        internal void Add(SpawnPool pool) { pools[pool.poolName] = pool; }
        internal void Remove(SpawnPool pool)
        {
            if (pools.TryGetValue(pool.poolName, out SpawnPool p) && ReferenceEquals(p, pool)) pools.Remove(pool.poolName);
        }
    }

    /// <summary>A prefab the pool spawns, as set in the editor.</summary>
    [Serializable]
    public class PrefabPool
    {
        /// <summary>
        /// The library's PrefabPool also holds preload, instance-limit and culling settings; this
        /// stub keeps only the prefab, so its pools never preload, cap or cull instances.
        /// </summary>
        public Transform prefab;
        public PrefabPool() { }
        public PrefabPool(Transform prefab) { this.prefab = prefab; }
    }

    public class SpawnPool : MonoBehaviour
    {
        /// <summary>The name in PoolManager.Pools; the object's name when left empty.</summary>
        public string poolName = "";
        public List<PrefabPool> prefabPools = new List<PrefabPool>();
        readonly List<Transform> spawned = new List<Transform>();
        readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();

        /// <summary>Where despawned instances wait.</summary>
        public Transform group => transform;
        /// <summary>Instances spawned and not despawned.</summary>
        public int Count => Spawned().Count;

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = name;
            PoolManager.Pools.Add(this);
        }

        void OnDestroy() => PoolManager.Pools.Remove(this);

        List<Transform> Spawned()
        {
            spawned.RemoveAll(t => t == null);
            return spawned;
        }

        public bool IsSpawned(Transform instance) => instance != null && Spawned().Contains(instance);

        public Transform Spawn(Transform prefab) => Spawn(prefab, null, null, null);
        public Transform Spawn(Transform prefab, Transform parent) => Spawn(prefab, null, null, parent);
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot) => Spawn(prefab, pos, rot, null);
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent) => Spawn(prefab, (Vector3?)pos, rot, parent);
        public Transform Spawn(GameObject prefab) => Spawn(prefab.transform, null, null, null);
        public Transform Spawn(GameObject prefab, Transform parent) => Spawn(prefab.transform, null, null, parent);
        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot) => Spawn(prefab.transform, pos, rot, null);
        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent) => Spawn(prefab.transform, (Vector3?)pos, rot, parent);

        /// <summary>Spawns the pool's prefab of that name.</summary>
        public Transform Spawn(string prefabName)
        {
            PrefabPool entry = prefabPools.FirstOrDefault(p => p != null && p.prefab != null && p.prefab.name == prefabName);
            if (entry == null) throw new ArgumentException("The pool '" + poolName + "' has no prefab named '" + prefabName + "'");
            return Spawn(entry.prefab);
        }

        Transform Spawn(Transform prefab, Vector3? pos, Quaternion? rot, Transform parent)
        {
            if (prefab == null) throw new ArgumentNullException(nameof(prefab));
            if (!prefabPools.Any(p => p != null && p.prefab == prefab)) prefabPools.Add(new PrefabPool(prefab));
            if (!despawned.TryGetValue(prefab, out List<Transform> waiting)) despawned[prefab] = waiting = new List<Transform>();
            waiting.RemoveAll(t => t == null);
            Transform inst;
            if (waiting.Count > 0)
            {
                inst = waiting[0];
                waiting.RemoveAt(0);
                inst.SetParent(parent != null ? parent : group, false);
            }
            else
            {
                inst = Instantiate(prefab, parent != null ? parent : group, false);
                inst.name = prefab.name + (prefabOf.Count(kv => kv.Value == prefab && kv.Key != null) + 1).ToString("000");
                prefabOf[inst] = prefab;
            }
            if (pos.HasValue) inst.position = pos.Value;
            if (rot.HasValue) inst.rotation = rot.Value;
            spawned.Add(inst);
            inst.gameObject.SetActive(true);
            return inst;
        }

        public void Despawn(Transform instance) => Despawn(instance, group);

        /// <summary>Despawns and puts the instance under the given parent.</summary>
        public void Despawn(Transform instance, Transform parent)
        {
            if (!IsSpawned(instance)) { Debug.LogWarning("SpawnPool " + poolName + ": " + (instance != null ? instance.name : "null") + " is not a spawned instance of this pool"); return; }
            spawned.Remove(instance);
            instance.gameObject.SetActive(false);
            instance.SetParent(parent != null ? parent : group, false);
            Transform prefab = prefabOf.TryGetValue(instance, out Transform p) ? p : instance;
            if (!despawned.TryGetValue(prefab, out List<Transform> waiting)) despawned[prefab] = waiting = new List<Transform>();
            waiting.Add(instance);
        }

        /// <summary>Despawns after this many seconds (scaled time), if it is still spawned then.</summary>
        public void Despawn(Transform instance, float seconds)
        {
            if (!IsSpawned(instance)) { Despawn(instance); return; }
            StartCoroutine(DespawnLater(instance, seconds, group));
        }
        public void Despawn(Transform instance, float seconds, Transform parent) => StartCoroutine(DespawnLater(instance, seconds, parent));

        IEnumerator DespawnLater(Transform instance, float seconds, Transform parent)
        {
            yield return new WaitForSeconds(seconds);
            if (IsSpawned(instance)) Despawn(instance, parent);
        }

        public void DespawnAll()
        {
            foreach (Transform t in Spawned().ToList()) Despawn(t);
        }
    }
}
