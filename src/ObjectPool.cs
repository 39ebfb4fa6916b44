/*
 * Keeps GameObjects in per-key lists under one persistent pool object, and creates them from
 * Resources prefabs when a list is empty. GetObject and RecycleObject form a take-and-return pair
 * keyed by the same string. On a low-memory event every pooled object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
	static ObjectPool sInstance;

	static public ObjectPool Instance
	{
		get {
			if (sInstance == null) {
				GameObject obj = new GameObject("ObjectPool");
				DontDestroyOnLoad(obj);
				sInstance = obj.AddComponent<ObjectPool>();
			}
			return sInstance;
		}
	}

	SortedDictionary<string, LinkedList<GameObject>> objectPools = new SortedDictionary<string, LinkedList<GameObject>>();

	void Awake()
	{
		Application.lowMemory += OnLowMemory;
	}

	public void PreloadObjects(string resPath, int count)
	{
		LinkedList<GameObject> pool;
		if (!objectPools.TryGetValue(resPath, out pool)) {

			pool = new LinkedList<GameObject>();
			objectPools.Add(resPath, pool);
		}

		// Tops the pool up to count rather than adding count: with 3 already pooled and count 5,
		// two are made.
		for (int i = pool.Count; i < count; ++i) {

			GameObject obj = Instantiate<GameObject>(Resources.Load<GameObject>(resPath), transform);
			obj.SetActive(false);
			pool.AddLast(obj);
		}
	}

	public GameObject GetObject(string resPath)
	{
		LinkedList<GameObject> pool;
		if (!objectPools.TryGetValue(resPath, out pool)) {

			pool = new LinkedList<GameObject>();
			objectPools.Add(resPath, pool);
		}

		// Takes the most recently added object, without activating it or moving it out from under
		// the pool.
		if (pool.Count > 0) {

			LinkedListNode<GameObject> node = pool.Last;
			pool.RemoveLast();
			return node.Value;
		}

		return Instantiate<GameObject>(Resources.Load<GameObject>(resPath), transform);
	}

	public void RecycleObject(string key, GameObject obj)
	{
		LinkedList<GameObject> pool;
		if (!objectPools.TryGetValue(key, out pool)) {

			pool = new LinkedList<GameObject>();
			objectPools.Add(key, pool);
		}

		// The object is not deactivated here; only its parent changes.
		pool.AddLast(obj);
		obj.transform.SetParent(transform);
	}

	void OnLowMemory()
	{
		// Only objects currently in a pool are destroyed; objects handed out by GetObject are
		// untouched.
		foreach (var item in objectPools) {
			foreach (var obj in item.Value) {
				Destroy(obj);
			}
			item.Value.Clear();
		}
		objectPools.Clear();
	}
}
