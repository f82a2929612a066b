/*
 * Shows an interstitial as either a Chartboost ad or one of the game's own map-pack ads drawn on a
 * plane in the scene. Start sizes that plane from the main camera's aspect and the ad image's
 * aspect, then hides it. SetupInterstitial decides in advance which kind will show and caches the
 * Chartboost one, and ShowAd later shows it. The own ad swings in through the MoveAd coroutine
 * while the game is paused, and AdPlaneController sends clicks on it to CloseAd or ClickAd.
 * Closing either kind leads to GamePrime.GotoNextMap, while clicking the own ad returns to the
 * menu.
 */
using UnityEngine;
using System.Collections;
using ChartboostSDK;

public class AdController : MonoBehaviour {

	public GameObject adPlanePrefab;

	public float adMoveTime = 0.5f;
	/// <summary>
	/// Probability from 0 to 1 that SetupInterstitial picks the own ad; 0.05 means about one call
	/// in twenty.
	/// </summary>
	public float ourAdChance = 0.05f;

	public float closeButtonSize = 0.75f;

	private GameObject adPlane;
	private Transform adPlaneTransform;

	private float adMaxY;
	/// <summary>
	/// Overwritten by SetupCalc from adMaxY and the camera aspect before anything reads it.
	/// </summary>
	private float adMaxX = 42.87f;
	private float adHeight = 110.0f;
	/// <summary>
	/// Margin taken off both sides of each fit dimension in SetupAdPlane, so 5 units in total.
	/// </summary>
	private float border = 2.5f;

	private int adLoc;
	/// <summary>
	/// Static so other scripts can read them without the instance; clickedAd stays -1 until
	/// SetupOurAd picks a map pack index.
	/// </summary>
	public static bool ourAdClicked;
	public static int clickedAd = -1;

	private Vector3 showLocation;
	private Vector3 storeLocation;

	public float cameraAspect;
	private bool setup = false;

	private static AdController _instance;
	public static AdController instance
	{
		get
		{
			// applicationIsQuitting is static, set by OnDestroy of any AdController and never
			// reset here, so from then on this getter always returns null.
			if (applicationIsQuitting) {
					Debug.LogWarning("[Singleton] Instance '"+ typeof(AdController) + 
					                 "' already destroyed on application quit." +
					                 " Won't create again - returning null.");
					return null;
			}

			// Lazy lookup for callers that run before Awake has stored the instance.
			if (_instance == null) {
				_instance = (AdController)FindObjectOfType(typeof(AdController));
			}
			return _instance;
		}
	}
	
	public void OnDestroy () {
		applicationIsQuitting = true;
	}

	private static bool applicationIsQuitting = false;

	void Awake() {
		// Each Awake overwrites the cached instance, so the most recently awakened component wins.
		_instance = this;

		showLocation = new Vector3(0.0f, adHeight, 0.0f);
	}

	void Start() {
		if(setup) {
			return;
		}

		// Order matters: SetupCalc fills adMaxX, adMaxY and adLoc, SpawnAdPlane creates the
		// transform, and SetupAdPlane needs both.
		SetupCalc();
		SpawnAdPlane();
		SetupAdPlane();
		adPlane.SetActive(false);
		setup = true;
	}

	void SpawnAdPlane() {
		adPlane = Instantiate(adPlanePrefab, new Vector3(0.0f, adHeight, 0.0f), Quaternion.identity) as GameObject;
		adPlaneTransform = adPlane.transform;
		// The -90 z angle equals MoveAd's forward start angle, so the first swing-in starts from
		// this pose.
		adPlaneTransform.eulerAngles = new Vector3(0.0f, 180.0f, -90.0f);

		adPlaneTransform.parent = transform;
	}

	void SetupCalc() {
		cameraAspect = Camera.main.aspect;

		// (30/180)*PI/2 is 15 degrees in radians; with adHeight 110 this gives 2 * 30 * tan(15°) ≈
		// 16.08, and an aspect of 1.5 then makes adMaxX ≈ 24.12.
		adMaxY = 2.0f * (140.0f - adHeight) * Mathf.Tan((30.0f / 180.0f) * Mathf.PI / 2.0f);
		adMaxX = adMaxY * cameraAspect;

		// Index into each map pack's ads array, used here and in SetupOurAd.
		adLoc = GameStore.gs.ReturnCorrectAd();
	}

	void SetupAdPlane() {
		// Tries a width-limited fit first, then a height-limited one. With 24.12 x 16.08 and ad
		// aspect 2: width 19.12 gives height 9.56, which fits under 11.08. With aspect 1: height
		// 19.12 is too tall, so the fit is 11.08 x 11.08.
		float bestFitX = adMaxX - border * 2.0f;
		float bestFitZ = bestFitX / GameStore.gs.mapPacks[0].ads[adLoc].aspect;

		float bestFitZ2 = (adMaxY - border * 2.0f);
		float bestFitX2 = (GameStore.gs.mapPacks[0].ads[adLoc].aspect * bestFitZ2);

		float bestFit;
		float bestFit2;
		if(bestFitZ <= bestFitZ2) {
			bestFit = bestFitX;
			bestFit2 = bestFitZ;
		} else if(bestFitX2 <= bestFitX) {
			bestFit = bestFitX2;
			bestFit2 = bestFitZ2;
		} else {
			// Reached only when neither comparison holds; for a positive aspect, bestFitZ >
			// bestFitZ2 already implies bestFitX2 < bestFitX. Ads are then switched off through
			// GameLobby.
			bestFit = -1;
			bestFit2 = -1;
		}

		if(bestFit == -1) {
			GameLobby.showAds = false;
			return;
		}

		// The 0.1 factor and the 5.0 offsets treat the plane mesh as 10 units across, so bestFit
		// becomes its world size and the position shifts the plane by half that size.
		adPlaneTransform.localScale = new Vector3(0.1f * bestFit, 1.0f, 0.1f * bestFit2);
		adPlaneTransform.position = new Vector3(-5.0f * adPlaneTransform.localScale.x, 
		                                        adHeight - (5.0f * adPlaneTransform.localScale.z), 
		                                         0.0f);

		// Inverting the ad's scale keeps the child close button at 0.1 * closeButtonSize per axis
		// however large the ad is; for example, an ad scale of 1.912 gives unX ≈ 0.523.
		float unX = 1.0f / adPlaneTransform.localScale.x;
		float unZ = 1.0f / adPlaneTransform.localScale.z;

		AdPlaneController.instance.closeButtonTransform.localScale = new Vector3(unX * (0.1f * closeButtonSize), 1.0f, unZ * (0.1f * closeButtonSize));;

		// Puts the button just past the ad's corner, offset by a quarter of closeButtonSize, and
		// 0.01 above the surface so it draws over the ad.
		AdPlaneController.instance.closeButtonTransform.localPosition = new Vector3(-1.0f * unX * (5.0f * adPlaneTransform.localScale.x + closeButtonSize * 0.25f), 
		                                                                             0.01f, 
		                                                                             -1.0f * unZ * (5.0f * adPlaneTransform.localScale.z + closeButtonSize * 0.25f));

		// attach ad to plane and use layering to make close button (just a plane)
		storeLocation = adPlaneTransform.position;
		adPlane.renderer.material.mainTexture = GameStore.gs.mapPacks[0].ads[adLoc].ad;
	}
	
	public void SetupInterstitial() {
		float adiKhan = Random.value;

		if(adiKhan <= ourAdChance) {
			// Only set here and cleared in ShowOurAd, so an own-ad choice stays pending until an
			// ad is shown.
			showOurAd = true;
		}

		if(showOurAd) {
			SetupOurAd();
		} else {
			if(!AdController.instance.CheckInterstitial()) {
				CacheInterstitial();
			}
		}
	}

	void SetupOurAd() {
		// Integer Random.Range excludes its upper bound, so this is always a valid mapPacks index;
		// it also chooses the pack named in ClickAd's analytics event.
		clickedAd = Random.Range(0, GameStore.gs.mapPacks.Length);
		adPlane.renderer.material.mainTexture = GameStore.gs.mapPacks[clickedAd].ads[adLoc].ad;
	}
	
	public bool CheckInterstitial() {
		
		// The own ad needs no download, so it counts as ready immediately.
		if(showOurAd) {
			return true;
		}
		return InterstitialReady();
	}

	public void CacheInterstitial() {
		Chartboost.cacheInterstitial(CBLocation.Default);
	}

	public void ShowInterstitial() {
		Chartboost.showInterstitial(CBLocation.Default);
	}

	bool InterstitialReady() {
		return Chartboost.hasInterstitial(CBLocation.Default);
	}
	
	private bool showOurAd = false;
	float startTime;
	float timeAtLastFrame;
	float timeAtCurrentFrame;
	float deltaTime;
	
	public void ShowAd() {
		// When no Chartboost interstitial is loaded, falls back to a randomly chosen own ad.
		if(!showOurAd) {
			if(InterstitialReady()) {
				ShowInterstitial();
				return;
			} else {
                SetupOurAd();
            }

		}

		ShowOurAd();
	}

	void ShowOurAd () {

		// Pauses before the plane appears; CloseAd and ClickAd undo the pause.
		GamePrime.instance.Pause(true);

		adPlane.SetActive(true);

		StartCoroutine(MoveAd(true));

		showOurAd = false;

	}
	
	public void CloseAd() {
		// The swing-out coroutine runs on while the game unpauses and moves to the next map
		// straight away.
		StartCoroutine(MoveAd(false));
		
		GamePrime.instance.Pause(false);
		
		AdClosed();
	}

	public void ClickAd() {
		if(GameLobby.trackEvents) {
			GA.API.Design.NewEvent("Purchase:AdClick:"+ GameStore.gs.mapPacks[clickedAd].name);
		}
		
		// Static flag left for other scripts after the return to the menu.
		ourAdClicked = true;
		
		StartCoroutine(MoveAd(false));
		
		GamePrime.instance.Pause(false);
		
		GamePrime.instance.BackToMenu();
	}

	void AdClosed() {
		// open next map here
		GamePrime.instance.GotoNextMap();
	}
	
	/// <summary>
	/// Every handler added here is removed in OnDisable, so a disabled controller gets no
	/// Chartboost callbacks.
	/// </summary>
	void OnEnable() {
		// Listen to all impression-related events
		Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitialEvent;
		Chartboost.didDismissInterstitial += didDismissInterstitialEvent;
		Chartboost.didCloseInterstitial += didCloseInterstitialEvent;
		Chartboost.didClickInterstitial += didClickInterstitialEvent;
		Chartboost.didCacheInterstitial += didCacheInterstitialEvent;
		Chartboost.didDisplayInterstitial += didShowInterstitialEvent;
	}
	
	void Update() {

	}
	
	void OnDisable() {
		// Remove event handlers
		Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitialEvent;
		Chartboost.didDismissInterstitial -= didDismissInterstitialEvent;
		Chartboost.didCloseInterstitial -= didCloseInterstitialEvent;
		Chartboost.didClickInterstitial -= didClickInterstitialEvent;
		Chartboost.didCacheInterstitial -= didCacheInterstitialEvent;
		Chartboost.didDisplayInterstitial -= didShowInterstitialEvent;
	}

	void didFailToLoadInterstitialEvent(CBLocation location, CBImpressionError error) {
		Debug.LogWarning(string.Format("didFailToLoadInterstitialEvent: {0} at location {1}", error, location));
	}

	void didDismissInterstitialEvent(CBLocation location) {
		// A dismissed Chartboost interstitial advances the map, just as CloseAd does.
		AdClosed();
	}

	void didCloseInterstitialEvent(CBLocation location) {}
	void didClickInterstitialEvent(CBLocation location) {}
	void didCacheInterstitialEvent(CBLocation location) {}
	void didShowInterstitialEvent(CBLocation location) {}

	IEnumerator MoveAd (bool forward) {
		// based on true/showAd and false/storeAd place
		// should end at showAd bool

		Vector3 center = new Vector3(showLocation.x, storeLocation.y, 0.0f);
		// Positions are made relative to a pivot so Slerp swings the plane along an arc around it
		// instead of a straight line.
		Vector3 storeRelCenter = storeLocation - center;
		Vector3 showRelCenter = showLocation - center;

		if(!forward) {
			// The swing-out runs from the shown position to storeLocation mirrored in x, so the
			// plane leaves on the opposite side.
			storeRelCenter = showLocation - center;
			showRelCenter = new Vector3(-1.0f * storeLocation.x, storeLocation.y, storeLocation.z) - center;
		}

		float startAngle = -90.0f;
		float endAngle = 0.0f;

		if(!forward) {
			startAngle = 0.0f;
			endAngle = 90.0f;
		}

		float angle = startAngle;

		float accumTime = 0.0f;
		// Uses unscaled real time, so the swing is not affected by Time.timeScale.
		timeAtLastFrame = Time.realtimeSinceStartup;

		// Slerp and LerpAngle clamp t to 0..1, so with adMoveTime 0.5 the motion ends after half a
		// second and the plane holds still until accumTime passes 1.0.
		while(accumTime <= 1.0f) {
			timeAtCurrentFrame = Time.realtimeSinceStartup;
			deltaTime = timeAtCurrentFrame - timeAtLastFrame;
			timeAtLastFrame = timeAtCurrentFrame;

			accumTime += deltaTime;

			float fracComplete = accumTime / adMoveTime;

			adPlaneTransform.position = Vector3.Slerp(storeRelCenter, showRelCenter, fracComplete);
			adPlaneTransform.position += center;
		
			angle = Mathf.LerpAngle(startAngle, endAngle, fracComplete);
			adPlaneTransform.eulerAngles = new Vector3(0.0f, 180.0f, angle);

			yield return null;
		}

		// Snaps to the exact shown pose in both directions; the reverse case is then hidden.
		adPlaneTransform.position = showLocation;
		adPlaneTransform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);

		if(!forward) {
			adPlane.SetActive(false);
		}
	}
}
