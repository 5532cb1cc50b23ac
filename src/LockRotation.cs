/*
 * Resets the object's world Euler rotation to targetRotation every frame.
 */
using UnityEngine;

public class LockRotation : MonoBehaviour
{
	public Vector3 targetRotation;
	
	void Update ()
	{
		gameObject.transform.eulerAngles = targetRotation;
	}
} 
