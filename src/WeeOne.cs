/*
 * Controls one character's looks and ragdoll. SetSkin puts materials from GameData.gd.playerSkins
 * on the body and head renderers and turns on the skin's accessory. Switching between animation
 * and ragdoll works by toggling isKinematic on ragdollBodies. Eject swaps the character for a
 * ragdolling clone with the same skin, launches the clone upward and hides the original; clones
 * destroy themselves once they fall below y -50.
 */
using UnityEngine;

public class WeeOne : MonoBehaviour {
	
	public GameObject[] ears = new GameObject[2];
	public GameObject hat;
	
	public Rigidbody[] ragdollBodies = new Rigidbody[8];
	public Animation weeAnimation;
	
	//Skin stuff
	public Utility utility;
	public Renderer[] bodyRenderers = new Renderer[3];
	public Renderer[] headRenderers = new Renderer[4];
	
	/// <summary>
	/// Kept so that Eject can give the clone the same skin.
	/// </summary>
	int mySkinID;
	public GameObject weeClone;
	public bool isClone = false;
	public PlayerController playerController;

	// Use this for initialization
	public void Start () {
	}
	
	// Update is called once per frame
	public void Update () {
		// Only clones are removed this way, and body 0 is the one that is checked.
		if (ragdollBodies[0].transform.position.y < -50 && isClone) {
			Destroy(gameObject);
		}
	}
	
	public void SetSkin (int skinID) {
		mySkinID = skinID;
		// Accessories are cleared first, so one left from an earlier skin does not stay on.
		ClearAccessory();
		for(int i = 0;i <bodyRenderers.Length; i++) {
			// Empty slots are skipped, so the renderer arrays may be partly filled.
			if (bodyRenderers[i])
				bodyRenderers[i].material = GameData.gd.playerSkins[skinID].baseSkin;	
		}
		for(int i = 0;i <headRenderers.Length; i++) {
			if (headRenderers[i])
				headRenderers[i].material = GameData.gd.playerSkins[skinID].secondSkin;	
		}
		// An accessoryID of 0 or less leaves the character without an accessory.
		if (GameData.gd.playerSkins[skinID].accessoryID > 0)
			SetAccessory(GameData.gd.playerSkins[skinID].accessoryID, skinID);
	}
	public void ClearAccessory() {
		Hat(false, 0);
		Ears(false, 0);
	}
	
	public void SetAccessory(int aID, int skinID) {
		// IDs other than 1 and 2 show nothing.
		switch (aID) {
		case 0:
			//none
			break;
		case 1:
			Hat(true, skinID);
			break;
		case 2:
			Ears(true, skinID);
			break;
		}
	}
	public void Hat(bool wearHat, int skinID) {
		if (hat)
			hat.SetActive(wearHat);
	}
	public void Ears(bool haveEars, int skinID) {
		for(int i = 0; i < ears.Length;i++) {
			if (ears[i]) {
				ears[i].SetActive(haveEars);
				// Ears take the skin's second material, the same one used on the head.
				ears[i].GetComponent<Renderer>().material = GameData.gd.playerSkins[skinID].secondSkin;
			}
		}
	}

	public void Idle () {
		// Fades the Idle clip up to full weight over half a second.
		weeAnimation.Blend("Idle", 1, 0.5f);
	}

	public void StopRagdoll () {
		for (int i = 0; i < ragdollBodies.Length; i++) {
			// Kinematic bodies ignore physics, so the animation drives the pose again.
			ragdollBodies[i].isKinematic = true;
		}
		Idle();
	}
	public void GoRagdoll () {
		// The animation is stopped first, so it no longer moves the bodies that physics now
		// controls.
		weeAnimation.Stop();
		for (int i = 0; i < ragdollBodies.Length; i++) {
			ragdollBodies[i].isKinematic = false;
		}
	}
	
	public void Impulse (Vector3 direction) {
		ragdollBodies[0].AddForce(direction, ForceMode.Impulse);
	}
	
	public void Eject (Vector3 direction) {
		GameObject newWee = (GameObject)Instantiate(weeClone, transform.position, transform.rotation);
		if (playerController) {
			// The player controller is given the clone as its corpse.
			playerController.corpse = newWee;
		}
		WeeOne newWeeScript = (WeeOne)newWee.GetComponent(typeof(WeeOne));
		newWeeScript.SetSkin(mySkinID);
		newWeeScript.isClone = true;
		
		newWeeScript.GoRagdoll();
		// Launches the clone upward with an impulse of 2000 on body 0.
		newWeeScript.Impulse(Vector3.up*2000);
		
		// The original is only deactivated, not destroyed.
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Frees every body index from 0 to 7, all eight of the default array, after stopping the
	/// animation.
	/// </summary>
	public void GoHeadAndArms () {
		weeAnimation.Stop();
		ragdollBodies[5].isKinematic = false;
		ragdollBodies[3].isKinematic = false;
		ragdollBodies[4].isKinematic = false;
		
		
		ragdollBodies[1].isKinematic = false;
		ragdollBodies[2].isKinematic = false;
		ragdollBodies[6].isKinematic = false;
		ragdollBodies[7].isKinematic = false;
		ragdollBodies[0].isKinematic = false;
	}
}
