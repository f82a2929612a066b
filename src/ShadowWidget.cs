/*
 * Fakes a drop shadow: each late frame it casts a ray straight down and moves, fades and scales
 * the child named Shadow to match the distance to the ground.
 */
using UnityEngine;

public class ShadowWidget : MonoBehaviour {
	public LayerMask shadowMask;
	public int shadowDistance = 200;
	
	Vector3 zeroPointShadow;
	GameObject shadow;
	Material shadowMaterial;
	
	// Use this for initialization
	public void Start () {
		shadow = transform.Find("Shadow").gameObject;
		shadowMaterial = shadow.GetComponent<Renderer>().material;
		// The starting scale is the base the shadow grows from.
		zeroPointShadow = shadow.transform.localScale;
	}
	
	// Update is called once per frame
	public void Update () {
	}
	
	public void LateUpdate () {
		RaycastHit hit;
		Physics.Raycast(transform.position, -Vector3.up, out hit, shadowDistance, shadowMask);
		// Nothing hit within range on shadowMask, so the shadow is made fully transparent.
		if (!hit.collider) {
			Color myColor = new Color(shadowMaterial.color.r, shadowMaterial.color.g, shadowMaterial.color.b, 0f);
			shadowMaterial.color = myColor;
		}
		else {
			float magnitude = (hit.point-transform.position).magnitude;
			// Alpha is capped at 0.4; with shadowDistance 200, a distance of 160 gives 0.2, while
			// 100 or less gives 0.4.
			float alpha = Mathf.Clamp(1- magnitude/shadowDistance, 0f,.4f);
			shadow.transform.position = new Vector3(transform.position.x, hit.point.y+.5f, transform.position.z);
			Color myColor = new Color(shadowMaterial.color.r, shadowMaterial.color.g, shadowMaterial.color.b, alpha);
			shadowMaterial.color = myColor;
			// Scale grows with distance: 100 out of 200 gives twice the base scale.
			shadow.transform.localScale = zeroPointShadow * ((magnitude*2/shadowDistance)+1);
		}
	}
}
