/*
 * Runs the shop window: consumable items bought with gold, gold packs bought through in-app
 * purchase, and a free item and free gold pack, each claimable after a cooldown by watching an
 * incentivized ad. Awake fills the static text of each row once. OnEnable hooks the buttons, draws
 * both lists and starts one-second timers for the cooldown text, and OnDisable undoes both. Row 0
 * of each list is treated as the free row. Each purchase or claim changes stock or gold through
 * Item, GoldPack and Data, saves, and redraws the affected lists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Heyzap;


// Window: Shop
public class WindowShop : MonoBehaviour {
	[SerializeField]
	GameObject windowClaim;
	[SerializeField]
	GameObject overlay;

	Transform[] transformItemList;
	Transform[] transformGoldList;

	Text textFreeItemCooldown;
	Text textFreeGoldCooldown;

	int claimCount;

	void Awake () {
		Transform itemsContent = transform.FindChild("Items Display");
		transformItemList = new Transform[Item.TotalItems];
		for (int i = 0; i < Item.TotalItems; i ++) {
			transformItemList[i] = itemsContent.FindChild("Item "+i);

			Item.Id id = (Item.Id)i;

			transformItemList[i].FindChild("Text Title").GetComponent<Text>().text = Item.GetName(id).ToUpper();
			transformItemList[i].FindChild("Text Description").GetComponent<Text>().text = Item.GetDescription(id);
			// The free row has no fixed price, so its cost text is not set.
			if (id != Item.Id.Random) {
				transformItemList[i].FindChild("Cost Display/Text").GetComponent<Text>().text = GlobalServices.ToCurrencyFormat(Item.GetCost(id));
			}
		}
		// Cached once so the one-second timer need not search the hierarchy.
		textFreeItemCooldown = transformItemList[0].Find("Cooldown Display/Text").GetComponent<Text>();

		Transform goldPacks = transform.FindChild("Gold Packs Display");
		transformGoldList = new Transform[GoldPack.TotalPacks];
		for (int i = 0; i < GoldPack.TotalPacks; i ++) {
			transformGoldList[i] = goldPacks.FindChild("Gold Pack "+i);

			GoldPack.Id id = (GoldPack.Id)i;

			transformGoldList[i].FindChild("Text Description").GetComponent<Text>().text = GoldPack.GetDescription(id);
			if (id != GoldPack.Id.Free) {
				transformGoldList[i].FindChild("Text Value").GetComponent<Text>().text = GlobalServices.ToCurrencyFormat(GoldPack.GetValue(id));
				transformGoldList[i].Find("Button Buy/Text Cost").GetComponent<Text>().text = GoldPack.GetCost(id).ToString();
			}
		}
		textFreeGoldCooldown = transformGoldList[0].FindChild("Cooldown Display/Text").GetComponent<Text>();
	}

	void OnEnable () {
		for (int i = 0; i < Item.TotalItems; i ++) {
			Item.Id id = (Item.Id)i;
			if (id != Item.Id.Random) {
				transformItemList[i].FindChild("Button Buy").GetComponent<Button>().onClick.AddListener(OnClickBuyItem);
			}else {
				transformItemList[i].FindChild("Button Claim").GetComponent<Button>().onClick.AddListener(OnClickClaimFreeItem);
			}
		}
		for (int i = 0; i < GoldPack.TotalPacks; i ++) {
			GoldPack.Id id = (GoldPack.Id)i;
			if (id != GoldPack.Id.Free) {
				transformGoldList[i].FindChild("Button Buy").GetComponent<Button>().onClick.AddListener(OnClickBuyGold);
			}else {
				transformGoldList[i].FindChild("Button Claim").GetComponent<Button>().onClick.AddListener(OnClickClaimFreeGold);
			}
		}

		ShowItems();
		ShowGoldPacks();

		// A delay of 0 updates the cooldown text immediately, then again every second while the
		// window is enabled.
		InvokeRepeating("UpdateFreeItemTime", 0f, 1f);
		InvokeRepeating("UpdateFreeGoldTime", 0f, 1f);
	}

	void OnDisable () {
		for (int i = 0; i < Item.TotalItems; i ++) {
			Item.Id id = (Item.Id)i;
			if (id != Item.Id.Random) {
				transformItemList[i].FindChild("Button Buy").GetComponent<Button>().onClick.RemoveListener(OnClickBuyItem);
			}else {
				transformItemList[i].FindChild("Button Claim").GetComponent<Button>().onClick.RemoveListener(OnClickClaimFreeItem);
			}
		}
		for (int i = 0; i < GoldPack.TotalPacks; i ++) {
			GoldPack.Id id = (GoldPack.Id)i;
			if (id != GoldPack.Id.Free) {
				transformGoldList[i].FindChild("Button Buy").GetComponent<Button>().onClick.RemoveListener(OnClickBuyGold);
			}else {
				transformGoldList[i].FindChild("Button Claim").GetComponent<Button>().onClick.RemoveListener(OnClickClaimFreeGold);
			}
		}

		CancelInvoke("UpdateFreeItemTime");
		CancelInvoke("UpdateFreeGoldTime");
	}

	void ShowItems () {
		// Claim display
		if (Item.IsFreeCooldownReady()) {
			transformItemList[0].FindChild("Button Claim").gameObject.SetActive(true);
			transformItemList[0].FindChild("Cooldown Display").gameObject.SetActive(false);
			transformItemList[0].FindChild("Button Claim").GetComponent<Button>().interactable = HZIncentivizedAd.IsAvailable();

		}else {
			transformItemList[0].FindChild("Button Claim").gameObject.SetActive(false);
			transformItemList[0].FindChild("Cooldown Display").gameObject.SetActive(true);
		}

		for (int i = 1; i < Item.TotalItems; i ++) {
			Item.Id id = (Item.Id)i;

			// Stock
			transformItemList[i].FindChild("Text Stock").GetComponent<Text>().text = "x "+Item.GetStock(id);

			// Buy button
			transformItemList[i].FindChild("Button Buy").GetComponent<Button>().interactable = (Item.GetCost(id) <= Data.GetGold());
		}
	}

	void ShowGoldPacks () {
		// Claim display
		if (GoldPack.IsFreeCooldownReady()) {
			transformGoldList[0].FindChild("Button Claim").gameObject.SetActive(true);
			transformGoldList[0].FindChild("Cooldown Display").gameObject.SetActive(false);
			transformGoldList[0].FindChild("Button Claim").GetComponent<Button>().interactable = HZIncentivizedAd.IsAvailable();

		}else {
			transformGoldList[0].FindChild("Button Claim").gameObject.SetActive(false);
			transformGoldList[0].FindChild("Cooldown Display").gameObject.SetActive(true);
		}
	}

	void UpdateFreeItemTime () {
		// Ticks do nothing while the countdown is hidden; once the cooldown ends, ShowItems swaps
		// in the claim button, which hides the countdown.
		if (textFreeItemCooldown.gameObject.activeSelf) {
			if (!Item.IsFreeCooldownReady()) {
				// Shows only the first eight characters of the remaining time's string form; a
				// shorter string would make Substring throw.
				textFreeItemCooldown.text = Item.GetFreeCooldownLeft().ToString().Substring(0, 8);
			}else {
				ShowItems();
			}
		}
	}

	void UpdateFreeGoldTime () {
		if (textFreeGoldCooldown.gameObject.activeSelf) {
			if (!GoldPack.IsFreeCooldownReady()) {
				textFreeGoldCooldown.text = GoldPack.GetFreeCooldownLeft().ToString().Substring(0, 8);
			}else {
				ShowGoldPacks();
			}
		}
	}

	void OnClickBuyItem () {
		// The pressed button is found through the event system, and its parent row's name, such as
		// Item 2, identifies which item to buy.
		string name = EventSystem.current.currentSelectedGameObject.transform.parent.name;

		Item.Id id = (Item.Id) (int.Parse(GlobalServices.Substring(name, "Item ")));
		int cost = Item.GetCost(id);

		Data.SpendGold(cost);

		Item.AddStock(id, 1);

		Data.Save();

		ShowItems();

		// AUDIO
		Audio.PlaySfx("sfx buy item");
		// END AUDIO
	}

	void OnClickClaimFreeItem () {
		if (HZIncentivizedAd.IsAvailable()) {
			// The listener runs for each ad state; only a completed view grants the reward, while
			// hide or failure just resumes audio.
			HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag)
			{
				if (adState.Equals("incentivized_result_complete")) {
					Audio.Unpause();
					Item.ClaimFree();
					// The number of free items to hand out is read from the loaded config key
					// free_item_qty and drives the chain of claim windows.
					claimCount = (int)TelnotixDataLoader.config.GetNumber("free_item_qty");
					GetFreeItem();
				} else if (adState.Equals("hide") || adState.Equals("failed")) {
					Audio.Unpause();
				}
			};
			HZIncentivizedAd.SetDisplayListener(listener);
			HZIncentivizedAd.Show();
			// Fetch an incentivized ad
			HZIncentivizedAd.Fetch();
			// Audio is paused while the ad plays and resumed by the listener on complete, hide or
			// failure.
			Audio.Pause();
		}

		// The click sound plays whether or not an ad was available.
		Audio.PlaySfx("sfx click");
	}

	void GetFreeItem () {
		// Each call grants one item and opens the claim window; CloseWindowClaimItem calls it
		// again until claimCount runs out.
		Item.Id randomId = (Item.Id)(Random.GetInteger(1, 3));
		Item.AddStock(randomId, 1);

		overlay.SetActive(true);
		
		windowClaim.GetComponent<WindowTween>().Show();

		// The close listener is added for each window shown and removed at the start of
		// CloseWindowClaimItem, so it does not stack across repeated claims.
		windowClaim.transform.FindChild("Button Close").GetComponent<Button>().onClick.AddListener(CloseWindowClaimItem);
		windowClaim.transform.Find("Content/Text").GetComponent<Text>().text = Item.GetName(randomId).ToUpper();
		windowClaim.transform.Find("Content/Icon").GetComponent<MultiImage>().index = (int)randomId;

		// AUDIO
		Audio.PlaySfx("sfx claim");
		// END AUDIO
	}

	void CloseWindowClaimItem () {
		overlay.SetActive(false);

		windowClaim.transform.FindChild("Button Close").GetComponent<Button>().onClick.RemoveListener(CloseWindowClaimItem);

		// With claimCount 3, the first two closes show another item and the third reaches 0, hides
		// the window and saves; stock added earlier is saved only at this last close.
		if (--claimCount > 0) {
			windowClaim.GetComponent<WindowTween>().Hide(true);
			GetFreeItem();
		}else {
			windowClaim.GetComponent<WindowTween>().Hide();
			Data.Save();
			ShowItems();
		}

		// AUDIO
		Audio.PlaySfx("sfx click");
		// END AUDIO
	}

	void OnClickBuyGold () {
		string name = EventSystem.current.currentSelectedGameObject.transform.parent.name;

		GoldPack.Id id = (GoldPack.Id) (int.Parse(GlobalServices.Substring(name, "Gold Pack ")));
		// Maps the row to a store product id; the Free pack has no case and buys nothing.
		switch(id){
			case GoldPack.Id.Pack1:
				IAPManager.Instance.Purchase("com.telnotix.zbr.iap1goldpack1", OnGoldPurchased);
				break;
			case GoldPack.Id.Pack2:
				IAPManager.Instance.Purchase("com.telnotix.zbr.iap2goldpack2", OnGoldPurchased);
				break;
			case GoldPack.Id.Pack3:
				IAPManager.Instance.Purchase("com.telnotix.zbr.iap3goldpack3", OnGoldPurchased);
				break;
		}

		// AUDIO
		Audio.PlaySfx("sfx click");
		// END AUDIO
	}

	/// <summary>
	/// Purchase callback that maps the product id back to a pack; an unknown id falls back to
	/// Pack1.
	/// </summary>
	void OnGoldPurchased (string productId)
	{
		GoldPack.Id id;

		switch (productId) {
		case "com.telnotix.zbr.iap1goldpack1":
			id = GoldPack.Id.Pack1;
			break;
		case "com.telnotix.zbr.iap2goldpack2":
			id = GoldPack.Id.Pack2;
			break;
		case "com.telnotix.zbr.iap3goldpack3":
			id = GoldPack.Id.Pack3;
			break;
		default:
			id = GoldPack.Id.Pack1;
			break;
		}

		GoldPack.OpenPack(id);

		Data.Save();

		// Items are redrawn too, because new gold can enable their Buy buttons.
		ShowItems();
		ShowGoldPacks();

		// AUDIO
		Audio.PlaySfx("sfx buy gold");
		// END AUDIO
	}

	void OnClickClaimFreeGold () {
		if (HZIncentivizedAd.IsAvailable()) {
			// Same ad flow as the free item, but a completed view grants one free gold pack.
			HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag)
			{
				if (adState.Equals("incentivized_result_complete")) {
					Audio.Unpause();
					GoldPack.ClaimFree();
					GetFreeGold();
				} else if (adState.Equals("hide") || adState.Equals("failed")) {
					Audio.Unpause();
				}
			};
			HZIncentivizedAd.SetDisplayListener(listener);
			HZIncentivizedAd.Show();
			// Fetch an incentivized ad
			HZIncentivizedAd.Fetch();
			Audio.Pause();
		}

		Audio.PlaySfx("sfx click");
	}

	void GetFreeGold () {
		// Gold is added before the window opens and is saved when the window is closed.
		GoldPack.OpenPack(GoldPack.Id.Free);

		overlay.SetActive(true);

		windowClaim.GetComponent<WindowTween>().Show();

		windowClaim.transform.FindChild("Button Close").GetComponent<Button>().onClick.AddListener(CloseWindowClaimGold);
		windowClaim.transform.Find("Content/Text").GetComponent<Text>().text = "+"+GlobalServices.ToCurrencyFormat(GoldPack.GetValue(GoldPack.Id.Free))+" GOLD";
		windowClaim.transform.Find("Content/Icon").GetComponent<MultiImage>().index = 0;

		// AUDIO
		Audio.PlaySfx("sfx claim");
		// END AUDIO
	}

	void CloseWindowClaimGold () {
		overlay.SetActive(false);

		// Removing the listener here balances the one added in GetFreeGold.
		windowClaim.transform.FindChild("Button Close").GetComponent<Button>().onClick.RemoveListener(CloseWindowClaimGold);

		windowClaim.GetComponent<WindowTween>().Hide();

		Data.Save();
		ShowGoldPacks();

		// AUDIO
		Audio.PlaySfx("sfx click");
		// END AUDIO
	}
}
