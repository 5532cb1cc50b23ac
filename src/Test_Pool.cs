/*
 * Manual test screen for StaticModel_Pool. Start initialises a pool with 10 and prefab. OnGUI
 * shows the pool's max, used and free counts, with buttons to fetch one item to a random spot or
 * to release the first item found in use.
 */
using UnityEngine;

public class Test_Pool : MonoBehaviour
{
	
	public GameObject prefab;
	
	private StaticModel_Pool _pool;
	
	void Start ()
	{
		_pool = new StaticModel_Pool();
		_pool.initialise (10,prefab);
	}
	
	
	void OnGUI()
	{
		GUI.Label(new Rect(10,10, 400,20), "MAX:" + _pool.itemsMax);
		GUI.Label(new Rect(10,30, 400,20), "USE:" + _pool.itemsUsed);
		GUI.Label(new Rect(10,50, 400,20), "FRE:" + _pool.itemsFree);
		
		if (GUI.Button(new Rect(10,100, 100,20), "GET"))
		{
			StaticModel_PoolItem item = (StaticModel_PoolItem)_pool.fetch();
			if(item != null)
			{
				// Moves the fetched instance to a random point in a 10-by-10 area on the ground
				// plane. If fetch returns nothing, nothing happens.
				item.prefabInstance.transform.position = new Vector3(Random.Range(-5f,5f),0,Random.Range(-5f,5f));
			}
		}
		
		if (GUI.Button(new Rect(10,130, 100,20), "REL"))
		{
			// break releases only one item per click, the first one in use in items order.
			foreach (StaticModel_PoolItem item in _pool.items)
			{
				if (item.inUse)
				{
					_pool.release(item);
					break;
				}
			}
		}
		
	}
}
