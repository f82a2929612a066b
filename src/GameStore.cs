using UnityEngine;

/// <summary>
/// The lobby's store: map packs and the all-arenas unlock, sold through the platform's billing
/// service. Maps unlock only when billing reports a product as paid or owned.
/// </summary>
public class GameStore : MonoBehaviour {

	public static GameStore gs;

	[System.Serializable]
	public class Ad {
		/// <summary>
		/// Width over height of the ad texture.
		/// </summary>
		public float aspect;
		public Texture ad;
	}

	[System.Serializable]
	public class MapPack {
		public string name;
		public string productID;
		/// <summary>
		/// MapData.mapName of each map the pack unlocks.
		/// </summary>
		public string[] maps = new string[0];
		/// <summary>
		/// 1 once bought or restored.
		/// </summary>
		public int purchased;
		/// <summary>
		/// The same ad in each aspect; every pack lists its aspects in the same order.
		/// </summary>
		public Ad[] ads = new Ad[0];
	}

	public MapPack[] mapPacks = new MapPack[0];
	public MapPack allArenas = new MapPack();
	int currentPack;

	public GameObject storeMenu;
	public GameObject mapPackStore;
	public TextMesh lblMapPack;

	public void Awake () {
		gs = this;
	}

	public void Start () {
		// The lobby is rebuilt after every match, so what billing reports as owned is unlocked
		// again.
		if (Billing.IsOwned(allArenas.productID)) {
			Unlock(allArenas.productID);
		}
		for (int i = 0; i < mapPacks.Length; i++) {
			if (Billing.IsOwned(mapPacks[i].productID)) {
				Unlock(mapPacks[i].productID);
			}
		}
		if (GameLobby.showAds) {
			GameLobby.instance.SetupChartboost();
		}
		// A click on our ad in the arena comes back here; its pack is shown once GameLobby has set
		// the menus up.
		if (AdController.ourAdClicked) {
			AdController.ourAdClicked = false;
			Invoke("OpenClickedPack", 0f);
		}
	}

	void OpenClickedPack () {
		if (AdController.clickedAd > -1 && AdController.clickedAd < mapPacks.Length) {
			currentPack = AdController.clickedAd;
		}
		DisplayStore();
		OpenMapPackStore();
	}

	/// <summary>
	/// The index, into every pack's ads, of the ad whose aspect is closest to the screen's.
	/// </summary>
	public int ReturnCorrectAd () {
		float screenAspect = (float)Screen.width / Screen.height;
		int best = 0;
		for (int i = 1; i < mapPacks[0].ads.Length; i++) {
			if (Mathf.Abs(mapPacks[0].ads[i].aspect - screenAspect) < Mathf.Abs(mapPacks[0].ads[best].aspect - screenAspect)) {
				best = i;
			}
		}
		return best;
	}

	public void DisplayStore () {
		GameLobby.menuLoc = GameLobby.MenuLocations.Store;
		storeMenu.SetActive(true);
		mapPackStore.SetActive(false);
	}

	public void HideStore () {
		mapPackStore.SetActive(false);
		storeMenu.SetActive(false);
		GameLobby.menuLoc = GameLobby.MenuLocations.Lobby;
	}

	public void OpenMapPackStore () {
		mapPackStore.SetActive(true);
		ShowMapPack();
	}

	public void CloseMapPackStore () {
		mapPackStore.SetActive(false);
	}

	/// <summary>
	/// Steps through the packs with wrap-around, as GameLobby.ChangeMap does through the maps.
	/// </summary>
	public void ChangeMapPack (bool direction) {
		GameLobby.instance.utility.PlaySound("Swipe", 1f);
		if (direction) {
			currentPack = (currentPack >= mapPacks.Length - 1) ? 0 : currentPack + 1;
		} else {
			currentPack = (currentPack <= 0) ? mapPacks.Length - 1 : currentPack - 1;
		}
		ShowMapPack();
	}

	void ShowMapPack () {
		if (mapPacks[currentPack].purchased == 1) {
			lblMapPack.text = "[OWNED] " + mapPacks[currentPack].name;
		} else {
			lblMapPack.text = mapPacks[currentPack].name;
		}
	}

	public void BuyMapPack () {
		if (mapPacks[currentPack].purchased == 1) {
			return;
		}
		Billing.Purchase(mapPacks[currentPack].productID, PurchaseFinished);
	}

	public void UnlockAllArenas () {
		if (allArenas.purchased == 1) {
			return;
		}
		Billing.Purchase(allArenas.productID, PurchaseFinished);
	}

	public void RestorePurchases () {
		Billing.RestorePurchases(PurchasesRestored);
	}

	/// <summary>
	/// A locked arena opens the store at the pack that holds it, or at the store's front when no
	/// pack does.
	/// </summary>
	public void PlayOnUnavailable (int mapID) {
		DisplayStore();
		for (int i = 0; i < mapPacks.Length; i++) {
			if (System.Array.IndexOf(mapPacks[i].maps, GameData.gd.maps[mapID].mapName) != -1) {
				currentPack = i;
				OpenMapPackStore();
				return;
			}
		}
	}

	void PurchaseFinished (string productID, bool paid) {
		if (!paid) {
			Debug.Log("Purchase of " + productID + " was not paid");
			return;
		}
		Unlock(productID);
	}

	void PurchasesRestored (string[] productIDs) {
		if (productIDs.Length == 0) {
			Debug.Log("No purchases to restore");
		}
		for (int i = 0; i < productIDs.Length; i++) {
			Unlock(productIDs[i]);
		}
	}

	void Unlock (string productID) {
		if (productID == allArenas.productID) {
			allArenas.purchased = 1;
			GameData.gd.MakeAllAvailable();
		}
		for (int i = 0; i < mapPacks.Length; i++) {
			if (productID == mapPacks[i].productID) {
				mapPacks[i].purchased = 1;
				for (int m = 0; m < mapPacks[i].maps.Length; m++) {
					GameData.gd.MakeMapAvailable(mapPacks[i].maps[m]);
				}
			}
		}
		if (mapPackStore.activeSelf) {
			ShowMapPack();
		}
	}
}
