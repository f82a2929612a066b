/*
 * Floor tile that shows the manager's to-be-destroyed material when marked. After DestroyTile it
 * loses its collider, and each frame it spins, falls ever faster and shrinks until it destroys
 * itself. Every tuning value comes from CrumblingFloorManager.Instance, so the manager must exist
 * before tiles are used.
 */
using UnityEngine;

public class CrumblingFloorTile : MonoBehaviour
{
	public Transform thisTransform;
	private GameObject thisGameObject;
	private Renderer thisRenderer;

	private bool startShrink;
	private float shrink;
	private Vector3 rotateAxis;

	private float downSpeed;

	void Awake ()
	{
		thisTransform = transform;
		thisGameObject = gameObject;
		thisRenderer = renderer;
	}

	void Start ()
	{
	}

	void Update ()
	{
		if(startShrink)
		{
			thisTransform.Rotate(rotateAxis*CrumblingFloorManager.Instance.crumbleStats.rotateSpeed*Time.deltaTime);
			thisTransform.Translate(Vector3.down * downSpeed * Time.deltaTime, Space.World);
			// Speed grows per frame by downSpeedIncrease, not scaled by time.
			downSpeed += CrumblingFloorManager.Instance.crumbleStats.downSpeedIncrease;
			// With shrinkSize 0.05, shrink reaches 0.9 after about 18 frames, and scale drops by
			// 0.05 each frame before that.
			if(shrink >= 0.9f)
			{
				startShrink = false;
				Destroy(thisGameObject);
				return;
			}
			thisTransform.localScale = (Vector3.one*Mathf.Clamp01(1-shrink));
			shrink += CrumblingFloorManager.Instance.crumbleStats.shrinkSize;
		}
	}
	
	public void DestroyTile ()
	{
		Destroy(collider);
		downSpeed = CrumblingFloorManager.Instance.crumbleStats.downSpeedStart;
		// The spin axis is perpendicular to both the tile's world position and its up vector.
		rotateAxis = Vector3.Cross(thisTransform.position, thisTransform.up);
		startShrink = true;
	}
	
	public void PrepareToDie ()
	{
		thisRenderer.material = CrumblingFloorManager.Instance.toBeDestroyedMaterial;
	}
	
	public void Decay ()
	{
	}
}
