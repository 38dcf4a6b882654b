/*
 * Reuses inactive copies of one prefab instead of creating new ones. Recycle deactivates an object
 * and queues it under the pool, and Instanciate hands back the oldest queued object before it
 * creates any new one.
 */
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
	private GameObject prefab;

	private System.Collections.Generic.Queue<GameObject> pool;

	public GameObject Prefab
	{
		get
		{
			return prefab;
		}
		set
		{
			prefab = value;
		}
	}

	public int Count => pool.Count;

	public void Awake()
	{
		// The queue only exists after Awake, so Count and the other methods need Awake to have
		// run.
		pool = new System.Collections.Generic.Queue<GameObject>();
	}

	public GameObject Instanciate(Vector3 position, Quaternion rotation)
	{
		GameObject gameObject;
		if (pool.Count < 1)
		{
			gameObject = Object.Instantiate(prefab, position, rotation);
		}
		else
		{
			gameObject = pool.Dequeue();
			gameObject.transform.parent = null;
			gameObject.transform.position = position;
			gameObject.transform.rotation = rotation;
			gameObject.SetActive(true);
			// Unity calls Start once per object, so reused objects get it again by message;
			// objects without a Start method are ignored.
			gameObject.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
		}
		return gameObject;
	}

	public void Recycle(GameObject obj)
	{
		obj.SetActive(value: false);
		obj.transform.parent = base.gameObject.transform;
		// The queue does not check for duplicates, so recycling the same object twice queues it
		// twice.
		pool.Enqueue(obj);
	}
}
