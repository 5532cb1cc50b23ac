/*
 * Awake flags this GameObject to persist across scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    void Awake()
    {
		DontDestroyOnLoad(gameObject);
	}
}
