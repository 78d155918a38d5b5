/*
 * Destroys its object once the attached particle system stops playing.
 */
using UnityEngine;

public class ParticleAutoDestory : MonoBehaviour
{
	void Update ()
	{
		if (GetComponent<ParticleSystem> () == null) {
			return;
		}
		if (!GetComponent<ParticleSystem> ().isPlaying) {
			Destroy (this.gameObject);
		}
	}
}
