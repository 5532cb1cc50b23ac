/*
 * Awake marks this object to survive scene loads.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
