/*
 * Loads effect prefabs and sound clips by name from Resources at call time, then spawns or plays
 * them relative to the object this component sits on. Awake publishes the component as the static
 * instance. Effects load by their plain name and sounds by "sfx_" plus the name, so
 * PlaySound("Impact", 0.2f) loads sfx_Impact. Most loaders log an error and return when the name
 * finds nothing, and the attached variants parent the new object to a transform so it follows
 * along.
 */
using UnityEngine;

public class Utility : MonoBehaviour {
	
	public static Utility 		instance;
	
	public void Awake()
	{
		instance = this;	
	}
	
	public void Init()
	{
		
	}
	
	public void SpawnEffect(string effect)
	{
		GameObject effectReady = Resources.Load(effect) as GameObject;
		if (!effectReady)
		{
			Debug.LogError("There was no particle found that matched the name " + effect + "!");
			return;
		}
		// The effect appears at this object's position with the prefab's own rotation, but it is
		// not parented.
		Instantiate(effectReady, transform.position, effectReady.transform.rotation);
	}
	
	public void SpawnEffectAtLoc(string effect, Vector3 pos, Quaternion rot)
	{
		GameObject effectReady = Resources.Load(effect) as GameObject;
		if (!effectReady)
		{
			Debug.LogError("There was no particle found that matched the name " + effect + "!");
			return;
		}
		Instantiate(effectReady, pos, rot);
	}
	
	public void SpawnAttachedEffect(string effect)
	{
		GameObject targetObject = Resources.Load(effect) as GameObject;
		if (!targetObject)
		{
			Debug.LogError("There was no particle found that matched the name " + effect + "!");
			return;
		}
		
		GameObject newEffect = (GameObject)Instantiate(targetObject, transform.position, targetObject.transform.rotation);
		
		if (newEffect)
		{
			newEffect.transform.parent = transform;
		}
	}
	
	public void SpawnAttachedEffect(string effect, Vector3 offset)
	{
		GameObject targetObject = Resources.Load(effect) as GameObject;
		if (!targetObject)
		{
			Debug.LogError("There was no particle found that matched the name " + effect + "!");
			return;
		}
		
		// The offset is in world axes from this object's position; PowerUp passes (0, -2, 0) to
		// put its ground impact two units below the crate's centre.
		GameObject newEffect = (GameObject)Instantiate(targetObject, transform.position + offset, targetObject.transform.rotation);
		
		if (newEffect)
		{
			newEffect.transform.parent = transform;
		}
	}
	
	/// <summary>
	/// There is no missing-resource check here, unlike the other loaders. Placement uses pos with
	/// the prefab's rotation turned rot degrees about Y.
	/// </summary>
	public void SpawnAttachedEffectToTransformWithPositionAndYRotation(string effect, Transform target, Vector3 pos, int rot)
	{
		GameObject targetObject = Resources.Load(effect) as GameObject;
		
		GameObject newEffect = (GameObject)Instantiate(targetObject, pos, Quaternion.Euler(0, rot, 0) * targetObject.transform.rotation);
		
		if (newEffect)
		{
			newEffect.transform.parent = target;
		}
	}
	
	public void PlaySoundAtLoc(string sound, Vector3 pos)
	{
		AudioClip thisSound = Resources.Load("sfx_" + sound) as AudioClip;
		if (!thisSound)
		{
			Debug.LogError("There was no sound clip found that matched the name " + sound + "!");
			return;
		}
		AudioSource.PlayClipAtPoint(thisSound, pos);
	}
	
	public void PlaySound(string sound, float volume)
	{
		AudioClip thisSound = Resources.Load("sfx_" + sound) as AudioClip;
		if (!thisSound)
		{
			Debug.LogError("There was no sound clip found that matched the name " + sound + "!");
			return;
		}
		// The clip plays through this object's own AudioSource, so the sound follows the object,
		// and the component needs an AudioSource.
		audio.PlayOneShot(thisSound, volume);
	}
	
	public void PlaySoundAtSource(string sound, float volume, GameObject source)
	{
		AudioClip thisSound = Resources.Load("sfx_" + sound) as AudioClip;
		AudioSource thisSoundSource = (AudioSource)source.GetComponent(typeof(AudioSource));
		if (!thisSound)
		{
			Debug.LogError("There was no sound clip found that matched the name " + sound + "!");
			return;
		}
		// The clip plays through source's AudioSource, so the sound follows that object, as
		// PowerUpBomber does for its plane model.
		thisSoundSource.PlayOneShot(thisSound, volume);
	}
	
	// Use this for initialization
	public void Start () {
	
	}
	
	// Update is called once per frame
	public void Update () {
	
	}
}
