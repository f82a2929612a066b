/*
 * Scene-wide helper that plays one-shot sounds and spawns effect prefabs on request. Awake stores
 * the component in the static instance, which PowerUp and PowerUpBomber reach through
 * Effects.instance, so one Effects must exist in the scene before those calls. Sound methods play
 * a clip at a world point at full volume, and effect methods instantiate a prefab with the
 * prefab's own rotation.
 */
using UnityEngine;

public class Effects : MonoBehaviour {
	
	public static Effects instance;
	
	/// <summary>
	/// Both arrays are indexed by the pID passed to PlayDeath and PlaySpawn, so pID must be below
	/// the array length, which is 4 by default.
	/// </summary>
	public GameObject[] death = new GameObject[4];
	public GameObject[] spawn = new GameObject[4];
	
	public AudioClip doorsClose;
	public AudioClip puckHit;
	public AudioClip puckImpact;
	public GameObject cratePoof;
	public GameObject detonation;
	public AudioClip detonationSound;
	
	void Awake()
	{
		instance = this;	
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void PlayDoorsClose(Vector3 target)
	{
		AudioSource.PlayClipAtPoint(doorsClose, target, 1.0f);
	}
	
	public void PlayPuckHit(Vector3 target)
	{
		AudioSource.PlayClipAtPoint(puckHit, target, 1.0f);
	}
	
	public void PlayPuckImpact(Vector3 target)
	{
		AudioSource.PlayClipAtPoint(puckImpact, target, 1.0f);
	}
	
	public void PlayDeath(int pID, Transform target)
	{
		SpawnEffectAttached(death[pID], target);
	}
	
	public void PlayDeath(int pID, Vector3 target)
	{
		SpawnEffectLocation(death[pID], target);
	}
	
	public void PlaySpawn(int pID, Vector3 target)
	{
		SpawnEffectLocation(spawn[pID], target);
	}
	
	public void PlayCratePoof(Vector3 target)
	{
		SpawnEffectLocation(cratePoof, target);
	}
	
	public void PlayDetonation(Vector3 target)
	{
		SpawnEffectLocation(detonation, target);
		AudioSource.PlayClipAtPoint(detonationSound, target, 1.0f);
	}
	
	public void PlayDetonation(Vector3 target, GameObject source)
	{
		SpawnEffectLocation(detonation, target);
		// The clip plays through the AudioSource on source rather than at a fixed point, so it
		// follows that object, and source needs an AudioSource.
		AudioSource sourceAudio = (AudioSource)source.GetComponent(typeof(AudioSource));
		sourceAudio.PlayOneShot(detonationSound, 1.0f);
	}
	
	public void SpawnEffectAttached(GameObject effect, Transform target)
	{
		GameObject spawnedEffect = (GameObject)Instantiate(effect, target.position, effect.transform.rotation);
		if (spawnedEffect)
		{
			spawnedEffect.transform.parent = target;
		}
	}
	
	public void SpawnEffectLocation(GameObject effect, Vector3 target)
	{
		Instantiate(effect, target, effect.transform.rotation);
	}
}
