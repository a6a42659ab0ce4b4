// Stand-in for PoolManager (PathologicalGames): PoolManager.Pools, SpawnPoolsDict and SpawnPool.
// Convention for the host: SpawnPool.Spawn("Name") on the pool "PoolName" uses, in this order,
//   1. a prefab the host put in the pool's `prefabs` table under "Name";
//   2. Resources.Load("PoolName/Name") (e.g. "Pool/Farmer": register the prefab under that path);
//   3. Resources.Load("Name").
// A pool asked for by name and not in the scene is made on the spot (a GameObject named after it
// carrying a SpawnPool). Spawned instances are parented under the pool, named after the prefab,
// and reused once despawned; Despawn deactivates them (after a delay on the engine clock if given).
using System.Collections.Generic;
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

		/// <summary>The pool of that name; made when missing.</summary>
		public SpawnPool this[string key]
		{
			get
			{
				SpawnPool pool;
				if (pools.TryGetValue(key, out pool) && pool != null) return pool;
				return Create(key);
			}
		}

		public bool ContainsKey(string poolName)
		{
			SpawnPool pool;
			return pools.TryGetValue(poolName, out pool) && pool != null;
		}

		public SpawnPool Create(string poolName)
		{
			GameObject go = new GameObject();
			go.name = poolName;
			SpawnPool pool = go.GetComponent<SpawnPool>();
			if (pool == null) pool = go.AddComponent<SpawnPool>();
			pool.poolName = poolName;
			pools[poolName] = pool;
			return pool;
		}

		internal void Add(SpawnPool pool) { pools[pool.poolName] = pool; }

		internal void Remove(SpawnPool pool)
		{
			SpawnPool known;
			if (pools.TryGetValue(pool.poolName, out known) && known == pool) pools.Remove(pool.poolName);
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		/// <summary>Name the pool is found under in PoolManager.Pools (the GameObject's name when empty).</summary>
		public string poolName = "";

		/// <summary>Prefabs by the name Spawn is called with (filled by the host, or loaded on first use).</summary>
		public Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		readonly Dictionary<string, List<Transform>> despawned = new Dictionary<string, List<Transform>>();
		readonly Dictionary<Transform, string> spawnedFrom = new Dictionary<Transform, string>();
		readonly List<KeyValuePair<Transform, float>> delayed = new List<KeyValuePair<Transform, float>>();

		void Awake()
		{
			if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
			PoolManager.Pools.Add(this);
		}

		void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}

		GameObject FindPrefab(string prefabName)
		{
			GameObject prefab;
			if (prefabs.TryGetValue(prefabName, out prefab) && prefab != null) return prefab;
			prefab = Resources.Load(poolName + "/" + prefabName) as GameObject;
			if (prefab == null) prefab = Resources.Load(prefabName) as GameObject;
			if (prefab != null) prefabs[prefabName] = prefab;
			return prefab;
		}

		/// <summary>An active instance of the named prefab: a despawned one again, or a new copy.</summary>
		public Transform Spawn(string prefabName)
		{
			List<Transform> free;
			if (despawned.TryGetValue(prefabName, out free))
			{
				while (free.Count > 0)
				{
					Transform t = free[free.Count - 1];
					free.RemoveAt(free.Count - 1);
					if (t == null) continue;
					t.gameObject.SetActive(true);
					t.transform.SendMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
					return t;
				}
			}
			GameObject prefab = FindPrefab(prefabName);
			if (prefab == null)
			{
				Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName);
				return null;
			}
			GameObject go = Object.Instantiate(prefab) as GameObject;
			go.name = prefabName;
			Transform inst = go.transform;
			inst.parent = transform;
			spawnedFrom[inst] = prefabName;
			go.SetActive(true);
			inst.SendMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return inst;
		}

		/// <summary>Deactivates the instance and keeps it for the next Spawn of its prefab.</summary>
		public void Despawn(Transform instance)
		{
			if (instance == null) return;
			delayed.RemoveAll(delegate (KeyValuePair<Transform, float> d) { return d.Key == instance; });
			string prefabName;
			if (!spawnedFrom.TryGetValue(instance, out prefabName)) prefabName = instance.name;
			spawnedFrom[instance] = prefabName;
			List<Transform> free;
			if (!despawned.TryGetValue(prefabName, out free))
			{
				free = new List<Transform>();
				despawned[prefabName] = free;
			}
			if (free.Contains(instance)) return;
			if (instance.gameObject.activeSelf)
				instance.SendMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
			instance.gameObject.SetActive(false);
			instance.parent = transform;
			free.Add(instance);
		}

		/// <summary>Despawns the instance after the given seconds.</summary>
		public void Despawn(Transform instance, float seconds)
		{
			if (instance == null) return;
			delayed.Add(new KeyValuePair<Transform, float>(instance, Time.time + seconds));
		}

		void Update()
		{
			if (delayed.Count == 0) return;
			float now = Time.time;
			List<Transform> due = new List<Transform>();
			foreach (KeyValuePair<Transform, float> d in delayed)
				if (d.Value <= now) due.Add(d.Key);
			foreach (Transform t in due) Despawn(t);
		}
	}
}
