/*
 * Handles taps on the ad plane. A hit within closeButtonSize * 2 of the close button's world x and
 * z closes the ad; any other hit counts as an ad click. Both go through AdController. Its lazy
 * singleton getter, which returns null once any instance has been destroyed, lets AdController
 * reach closeButtonTransform for sizing.
 */
using UnityEngine;

public class AdPlaneController : MonoBehaviour {

	public GameObject closeButton;
	public Transform closeButtonTransform;
	public GameObject adPlaneBack;
	public Transform adPlaneBackTransform;

	private static AdPlaneController _instance = null;
	public static AdPlaneController instance
	{
		get
		{
			if (applicationIsQuitting) {
				Debug.LogWarning("[Singleton] Instance '"+ typeof(AdPlaneController) + 
				                 "' already destroyed on application quit." +
				                 " Won't create again - returning null.");
				return null;
			}

			if (_instance == null) {
				_instance = (AdPlaneController)FindObjectOfType(typeof(AdPlaneController));
			}
			return _instance;
		}
	}
	
	public void OnDestroy () {
		applicationIsQuitting = true;
	}

	private static bool applicationIsQuitting = false;

	public void Click(Vector3 hitPoint) {
		// With closeButtonSize 0.75, a hit within 1.5 units on both x and z counts as the close
		// button.
		if(Mathf.Abs (hitPoint.x - closeButtonTransform.position.x) < AdController.instance.closeButtonSize * 2.0f) {
			if(Mathf.Abs (hitPoint.z - closeButtonTransform.position.z) < AdController.instance.closeButtonSize * 2.0f) {
				AdController.instance.CloseAd();
				return;
			}
		}

		AdController.instance.ClickAd();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
