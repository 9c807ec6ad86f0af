// Stand-in for the PoolManager asset (PathologicalGames): named spawn pools that reuse despawned
// instances. Only what the game calls.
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

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (!pools.TryGetValue(poolName, out pool) || !pool)
                    throw new KeyNotFoundException("A Pool with the name '" + poolName + "' not found.");
                return pool;
            }
        }

        internal void Add(SpawnPool pool) { pools[pool.poolName] = pool; }
    }

    /// <summary>A pool component in the scene, registered under its poolName (or its object's name).</summary>
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly List<Transform> spawned = new List<Transform>();
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly Dictionary<Transform, int> spawnCount = new Dictionary<Transform, int>();

        void Awake()
        {
            if (poolName == "") poolName = name;
            PoolManager.Pools.Add(this);
        }

        public bool IsSpawned(Transform instance) { return spawned.Contains(instance); }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot) { return Spawn(prefab.transform, pos, rot); }
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            // Any despawned instance made from the same prefab is reused, with no preloading,
            // culling or instance limit; PoolManager keeps a PrefabPool per prefab where those are
            // set.
            Transform instance = prefabOf.Keys.FirstOrDefault(t => t && prefabOf[t] == prefab && !spawned.Contains(t));
            if (instance == null)
            {
                instance = Instantiate(prefab, pos, rot);
                instance.name = prefab.name + (prefabOf.Count + 1).ToString("000");
                instance.SetParent(transform, true);
                prefabOf[instance] = prefab;
            }
            else
            {
                instance.position = pos;
                instance.rotation = rot;
                instance.gameObject.SetActive(true);
            }
            spawned.Add(instance);
            spawnCount[instance] = spawnCount.TryGetValue(instance, out int count) ? count + 1 : 1;
            instance.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (!spawned.Contains(instance))
            {
                Debug.LogError(string.Format("SpawnPool {0}: {1} wasn't spawned from this pool.", poolName, instance.name));
                return;
            }
            spawned.Remove(instance);
            instance.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnLater(instance, seconds));
        }

        /// <summary>Only the spawn it was asked for: not one that was despawned and handed out again meanwhile.</summary>
        IEnumerator DespawnLater(Transform instance, float seconds)
        {
            int spawn;
            spawnCount.TryGetValue(instance, out spawn);
            yield return new WaitForSeconds(seconds);
            if (spawned.Contains(instance) && spawnCount[instance] == spawn) Despawn(instance);
        }

        public void DespawnAll()
        {
            foreach (Transform instance in spawned.ToList()) Despawn(instance);
        }
    }
}
