/*
 * Destroys its own game object destroyDelay after Awake, scheduled through CustomInvoke.
 */
using UnityEngine;

public class PhotoParticle : MonoBehaviour
{
	[SerializeField] float destroyDelay;
	void Awake()
	{
		CustomInvoke.Invoke(this, DeSpawn, destroyDelay);
	}

	void DeSpawn()
	{
		Destroy(gameObject);
	}

}
