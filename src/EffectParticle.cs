using UnityEngine;

/// <summary>
/// Particle effect carried by the runner while a power-up lasts. Switched off, it stops emitting,
/// stays where it is and removes itself once the last particles have faded.
/// </summary>
public class EffectParticle : MonoBehaviour {

	public ParticleSystem[] particles = new ParticleSystem[0];
	public float emissionRate = 10f;
	public float fadeTime = 1f;

	public void enable(bool state) {
		foreach (ParticleSystem ps in particles) {
			if (ps != null) {
				ps.emissionRate = state ? emissionRate : 0f;
			}
		}
		if (state) {
			CancelInvoke("remove");
			gameObject.SetActive(true);
		} else {
			transform.parent = null;
			Invoke("remove", fadeTime);
		}
	}

	void remove() {
		Destroy(gameObject);
	}
}
