using UnityEngine;

/// <summary>
/// Camera rig: in gameplay it trails the target from behind and above; in the character store
/// modes it moves onto the focus point it is given. Position eases in, rotation follows the target.
/// </summary>
public class CameraController : MonoBehaviour {
	public enum cameraMode {
		gameplay,
		characterStore,
		characterStore_upgrade
	}

	public cameraMode camMode = cameraMode.gameplay;
	public Transform targetTransform;
	public float followDistance = 5f;
	public float followHeight = 3f;
	public float smoothing = 5f;

	void LateUpdate(){
		if (targetTransform == null) return;
		Vector3 wanted = targetTransform.position;
		if (camMode == cameraMode.gameplay){
			wanted = wanted - targetTransform.forward * followDistance + Vector3.up * followHeight;
		}
		transform.position = transform.position + (wanted - transform.position) * Mathf.Clamp(smoothing * Time.deltaTime, 0f, 1f);
		transform.rotation = targetTransform.rotation;
	}
}
