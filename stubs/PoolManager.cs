// Stand-in for PathologicalGames PoolManager: named spawn pools that instantiate the host's
// prefab by name, or reuse a despawned instance of it, and hide what is despawned.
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

		// The pool's holder object is made when first asked for, and again once it was destroyed.
		public SpawnPool this[string poolName]
		{
			get
			{
				SpawnPool pool;
				if (!pools.TryGetValue(poolName, out pool) || pool == null)
					pools[poolName] = pool = new GameObject(poolName).AddComponent<SpawnPool>();
				return pool;
			}
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		readonly Dictionary<Transform, string> prefabOf = new Dictionary<Transform, string>();
		readonly List<Transform> despawned = new List<Transform>();

		public Transform Spawn(string prefabName)
		{
			despawned.RemoveAll(t => t == null);
			Transform instance = despawned.Find(t => prefabOf[t] == prefabName);
			if (instance != null)
				despawned.Remove(instance);
			else
			{
				instance = ((GameObject)Instantiate(Resources.Load(prefabName) as GameObject)).transform;
				prefabOf[instance] = prefabName;
			}
			instance.parent = transform;
			instance.gameObject.SetActive(true);
			return instance;
		}

		public void Despawn(Transform instance)
		{
			instance.gameObject.SetActive(false);
			if (prefabOf.ContainsKey(instance) && !despawned.Contains(instance)) despawned.Add(instance);
		}

		public void Despawn(Transform instance, Transform parent)
		{
			instance.parent = parent;
			Despawn(instance);
		}
	}
}
