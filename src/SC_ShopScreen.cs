/*
 * Builds and runs the in-game shop. At start it creates one tab button and one content page for
 * each tab entry of the shop asset, fills each page with skin buttons whose status comes from the
 * saved owned lists, and wires the two named buy buttons to purchase callbacks. Clicking a skin
 * previews it on the character and, if it is already owned, equips and saves it; buying spends
 * coins, records ownership in the save container and re-evaluates the buy and unlock buttons. A
 * random-unlock coroutine cycles a highlight over a page's buyable skins before granting one, and
 * its flag blocks tabs, skin clicks, purchases and opening or closing the shop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SC_ShopScreen : MonoBehaviour
{
	/// <summary>
	/// One page per tab: the buyable type it holds, its content transform, its skin buttons and the
	/// button currently selected, which is null until something is selected and again after
	/// DeselectSkinButtons clears it.
	/// </summary>
	public class CL_StorePages
	{
		public SO_Shop.CL_BuyableItem.e_buyableType buyable_type;

		public Transform t_content_tab;

		public SC_SkinButton[] skin_buttons;

		public SC_SkinButton cur_skin_button;


	}

	[Header("Scriptable Object")]
	[SerializeField]
	private SO_Shop so_shop;

	/// <summary>
	/// Prefabs instantiated by InitStore: one tab button and one content page per tab, and one skin
	/// button per item.
	/// </summary>
	[SerializeField]
	private GameObject go_ContentTabPrefab;
	[SerializeField]
	private GameObject go_ButtonTabPrefab;
	[SerializeField]
	private GameObject go_ButtonSkinPrefab;

	[SerializeField]
	private Transform t_ContentTabsParent;
	[SerializeField]
	private Transform t_ButtonTabsParent;

	/// <summary>
	/// Parallel to store_pages, so index x in both refers to the same tab; OnTabButtonClick relies
	/// on this to map a clicked tab to its page.
	/// </summary>
	private SC_TabButton[] tab_buttons;

	/// <summary>
	/// Ordered like so_shop.tab_buttons; every lookup by buyable_type takes the first page whose
	/// type matches.
	/// </summary>
	public CL_StorePages[] store_pages;

	/// <summary>
	/// Assigned in Awake, so if several shops exist the last one to wake is the one reachable here.
	/// </summary>
	public static SC_ShopScreen Instance;

	[SerializeField]
	private Transform t_screenshop;

	[SerializeField]
	public Camera camera_shop;

	[SerializeField]
	private AnimationCurve ac_random_skin_animation = null;

	/// <summary>
	/// Every buy button under the shop screen; roles are told apart only by GameObject name,
	/// "UnlockButton" for the random roll and "BuyButton" for the selected skin.
	/// </summary>
	public SC_BuyButton[] buy_buttons;

	/// <summary>
	/// True from the first step of RandomSkinCoroutine until the roll is granted; checked by every
	/// entry point that could change selection or spend coins.
	/// </summary>
	private bool b_random_animation_is_playing;

	[Header("Notification")]
	[SerializeField]
	private GameObject go_notification_Object;

	private Text txt_shop_notification_count;

	/// <summary>
	/// Starts at 0, which matches the first tab that InitStore turns on.
	/// </summary>
	private int i_cur_page_id;

	/// <summary>
	/// Raised after a direct purchase completes, and right after a random purchase starts, before
	/// its roll has finished.
	/// </summary>
	public event Action OnBuySkin;

	
	private void Awake ()
	{
		Instance = this;
		// The true argument includes inactive children, which matters because Start deactivates
		// the shop screen right after InitStore.
		buy_buttons = t_screenshop.GetComponentsInChildren<SC_BuyButton>(true);
		txt_shop_notification_count = go_notification_Object.GetComponentInChildren<Text>();
	}

	// Use this for initialization
	void Start ()
	{
		// InitStore must run before UpdateNotificationIcon, which reads store_pages and returns
		// early while it is still null.
		InitStore();
		t_screenshop.gameObject.SetActive(false);
		camera_shop.gameObject.SetActive(false);
		UpdateNotificationIcon();
	}
	
	// Update is called once per frame
	void Update ()
	{
		

	}

	/// <summary>
	/// Counts pages that still hold at least one Buyable skin and whose random-unlock price the
	/// player can afford. Example: three pages, two with buyable skins priced 400 and 600, and 500
	/// coins give a count of 1, so the icon is shown with "1"; a count of 0 hides it.
	/// </summary>
	public void UpdateNotificationIcon()
	{
		if(store_pages == null)
			return;

		int pages_to_notify_count = 0;

		for(int page_id = 0; page_id < store_pages.Length; page_id++)
		{
			int buyable_count = 0;

			for(int skin_id = 0; skin_id < store_pages[page_id].skin_buttons.Length; skin_id++)
			{
				if(store_pages[page_id].skin_buttons[skin_id].cl_buyable_item.buyable_status == SO_Shop.CL_BuyableItem.e_buyableStatus.Buyable)
				{
					buyable_count++;
				}
			}

			// Reads the price from so_shop.tab_buttons at the same index, relying on store_pages
			// being built in that order.
			if(buyable_count > 0 && GameManager.Instance.currentCoins >= so_shop.tab_buttons[page_id].i_random_buy_price)
			{
				pages_to_notify_count ++;
			}
		}

		// Notification feedback
		if(pages_to_notify_count == 0)
		{
			go_notification_Object.SetActive(false);
		}
		else
		{
			go_notification_Object.SetActive(true);
			txt_shop_notification_count.text = pages_to_notify_count.ToString();
		}
	}

	/// <summary>
	/// Toggles the shop screen, its camera and the rope display together, and shows the start
	/// screen only while the shop is closed. Opening refreshes the unlock button; closing reapplies
	/// the saved equipment, which replaces any unowned skin that was only being previewed.
	/// </summary>
	public void Show_ShopScreen(bool _b)
	{
		// Ignored while a random roll plays, so the shop can be neither opened nor closed
		// mid-animation.
		if(b_random_animation_is_playing)
			return;

		t_screenshop.gameObject.SetActive(_b);
		camera_shop.gameObject.SetActive(_b);
        RopeManager.Instance.ShowRopeInShop(_b);
		
		UIManager.Instance.ShowStartScreen(!_b);

		if(_b)
		{
            PrepareUnlockButton();
		}
		else
		{
            LoadOnlySavedSkins();
		}
	}

    /// <summary>
    /// Configures only the button named "UnlockButton", for the current page: hidden when no
    /// Buyable skin remains there, otherwise can_buy or cant_buy by comparing coins with that tab's
    /// random price. No skin is passed because the random price is not tied to a single item.
    /// </summary>
    public void PrepareUnlockButton()
    {
    	foreach (var but in buy_buttons)
    	{
    		if(but.name == "UnlockButton")
    		{
				// Check if this page has any buyable item remaining
				bool has_buyable_items = false;

				for(int x = 0; x < store_pages[i_cur_page_id].skin_buttons.Length; x ++)
				{
					if(store_pages[i_cur_page_id].skin_buttons[x].cl_buyable_item.buyable_status == SO_Shop.CL_BuyableItem.e_buyableStatus.Buyable)
					{
						has_buyable_items = true;
						break;
					}
				}

				// Can buy a random skin ?
	    		if(has_buyable_items == false)
	    		{
	    			// Hidden
					but.SetUpButton(SC_BuyButton.e_buy_button_type.hidden, null, 0, i_cur_page_id);
	    		}
	    		else
	    		{
	    			// Can buy
		    		if(GameManager.Instance.currentCoins >= so_shop.tab_buttons[i_cur_page_id].i_random_buy_price)
		    		{
						but.SetUpButton(SC_BuyButton.e_buy_button_type.can_buy, null, so_shop.tab_buttons[i_cur_page_id].i_random_buy_price, i_cur_page_id);
		    		}
		    		// Can't buy
		    		else
		    		{
						but.SetUpButton(SC_BuyButton.e_buy_button_type.cant_buy, null, so_shop.tab_buttons[i_cur_page_id].i_random_buy_price, i_cur_page_id);
		    		}				
	    		}
    		}
    	}
    }

	/// <summary>
	/// Matches the clicked tab by reference and turns every other tab off. i_cur_page_id is set
	/// before PrepareUnlockButton, which reads it; SetUpCurSkin points the buy button at the new
	/// page's selected skin.
	/// </summary>
	public void OnTabButtonClick(SC_TabButton _button)
	{
		if(b_random_animation_is_playing)
			return;

		// Change tab content
		for(int x = 0; x < tab_buttons.Length; x ++)
		{
			if(tab_buttons[x] == _button)
			{
        		tab_buttons[x].SetTabOn(true);

        		SetUpCurSkin(store_pages[x].buyable_type);
				i_cur_page_id = x;
				PrepareUnlockButton();
			}
			else
			{
				tab_buttons[x].SetTabOn(false);
			}
		}
	}

	/// <summary>
	/// Finds the page by the skin's type, then applies the skin to the character even when it is
	/// not owned, so it acts as a preview. Selection happens before SetUpCurSkin because that
	/// method returns early while the page's current button is null.
	/// </summary>
	public void OnSkinButtonCLick(SC_SkinButton _skin_button)
	{
		if(b_random_animation_is_playing)
			return;

		// Find page
		int page_id = -1;

		for(int page = 0; page < store_pages.Length; page ++)
		{
			if(store_pages[page].buyable_type == _skin_button.cl_buyable_item.buyable_type)
			{
				page_id = page;
				break;
			}
		}

		// A skin whose type has no page is ignored.
		if(page_id < 0)
			return;

		// select skin and deselect other skin		
		for (var currentSkinSlot = 0; currentSkinSlot < store_pages[page_id].skin_buttons.Length; currentSkinSlot++)
		{
			if(store_pages[page_id].skin_buttons[currentSkinSlot] == _skin_button)
			{
        		ChangeCurrentSkin(store_pages[page_id].buyable_type, store_pages[page_id].skin_buttons[currentSkinSlot].cl_buyable_item.s_unique_name);
                SelectCurSkinButton(_skin_button);

                // Set up Cur skin
                SetUpCurSkin(store_pages[page_id].buyable_type);

                // Only owned skins are written to the save; a preview of an unowned skin is undone
                // when LoadOnlySavedSkins runs on close.
                if(store_pages[page_id].skin_buttons[currentSkinSlot].cl_buyable_item.buyable_status == SO_Shop.CL_BuyableItem.e_buyableStatus.Bought)
                {
                    SaveSelectedSkin(store_pages[page_id].skin_buttons[currentSkinSlot].cl_buyable_item);
                }
			}
			else
			{
        		store_pages[page_id].skin_buttons[currentSkinSlot].SelectSkin(false);
			}
		}
	}

	/// <summary>
	/// Writes the equipped name for the item's type. Normal clothes and head accessories are worn
	/// together while special clothes are worn alone: equipping either normal piece while special
	/// clothes are on clears the flag and reapplies the saved other piece, whose page selection was
	/// cleared when the special clothes were applied.
	/// </summary>
	private void SaveSelectedSkin(SO_Shop.CL_BuyableItem _item)
	{
		switch(_item.buyable_type)
		{
			case SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes:
				SC_SaveManager.saveContainer.shop.s_normal_clothes = _item.s_unique_name;

				if(SC_SaveManager.saveContainer.shop.b_is_wearing_special_clothes)
				{
					SC_SaveManager.saveContainer.shop.b_is_wearing_special_clothes = false;
					ChangeCurrentSkin(SO_Shop.CL_BuyableItem.e_buyableType.head_accessories, SC_SaveManager.saveContainer.shop.s_head_accessory);
					SelectCurSkinButton(SO_Shop.CL_BuyableItem.e_buyableType.head_accessories, SC_SaveManager.saveContainer.shop.s_head_accessory);
				}
				break;
			case SO_Shop.CL_BuyableItem.e_buyableType.head_accessories:
				SC_SaveManager.saveContainer.shop.s_head_accessory = _item.s_unique_name;
				if(SC_SaveManager.saveContainer.shop.b_is_wearing_special_clothes)
				{
					SC_SaveManager.saveContainer.shop.b_is_wearing_special_clothes = false;
					ChangeCurrentSkin(SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes, SC_SaveManager.saveContainer.shop.s_normal_clothes);
					SelectCurSkinButton(SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes, SC_SaveManager.saveContainer.shop.s_normal_clothes);
				}
				break;
			case SO_Shop.CL_BuyableItem.e_buyableType.special_clothes:
				SC_SaveManager.saveContainer.shop.s_special_clothes = _item.s_unique_name;
				SC_SaveManager.saveContainer.shop.b_is_wearing_special_clothes = true;
				break;
			case SO_Shop.CL_BuyableItem.e_buyableType.rope_accessories:
				SC_SaveManager.saveContainer.shop.s_rope_accessories = _item.s_unique_name;
				break;
			case SO_Shop.CL_BuyableItem.e_buyableType.dances:
				SC_SaveManager.saveContainer.shop.s_dances = _item.s_unique_name;
				break;
		}

		// Saves after every branch, including a type no case handles.
		SC_SaveManager.Save();
	}

    /// <summary>
    /// Proceeds only with a skin, no roll running and enough coins for the item value. Coins are
    /// spent before ReceiveSkin records and equips the skin, then PrepareUnlockButton sees one
    /// fewer Buyable item and the buy button is hidden.
    /// </summary>
    public void BuySkin(SC_BuyButton _buy_button, SC_SkinButton _skin_button)
    {
    	if(_skin_button != null && b_random_animation_is_playing == false && GameManager.Instance.currentCoins >= _skin_button.cl_buyable_item.i_item_value)
    	{
    		GameManager.Instance.SpendCoins(_skin_button.cl_buyable_item.i_item_value);
			ReceiveSkin(_skin_button);
			PrepareUnlockButton();
			_buy_button.gameObject.SetActive(false);

			if(OnBuySkin != null)
				OnBuySkin();
		}
	}

	/// <summary>
	/// Adds the skin's name to the owned list for its type, skipping duplicates, and when
	/// _b_attribute_skin is true also makes it the equipped one. Clothing types also set the
	/// special-clothes flag, to true for special clothes and false otherwise; rope accessories and
	/// dances leave it alone. Coins are not touched here, callers spend them first, and the change
	/// is saved at the end.
	/// </summary>
	public void ReceiveSkin(SC_SkinButton _skin_button, bool _b_attribute_skin = true)
	{
		switch(_skin_button.cl_buyable_item.buyable_type)
		{
			case SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes:
				if(SC_SaveManager.saveContainer.shop.li_normal_clothes.Contains(_skin_button.cl_buyable_item.s_unique_name) == false)
				{
					SC_SaveManager.saveContainer.shop.li_normal_clothes.Add(_skin_button.cl_buyable_item.s_unique_name);
				}
				if(_b_attribute_skin)
                {
					SC_SaveManager.saveContainer.shop.s_normal_clothes = _skin_button.cl_buyable_item.s_unique_name;
					SC_SaveManager.saveContainer.shop.b_is_wearing_special_clothes = false;
				}
				break;
			case SO_Shop.CL_BuyableItem.e_buyableType.head_accessories:
				if(SC_SaveManager.saveContainer.shop.li_head_accessory.Contains(_skin_button.cl_buyable_item.s_unique_name) == false)
				{
					SC_SaveManager.saveContainer.shop.li_head_accessory.Add(_skin_button.cl_buyable_item.s_unique_name);
				}
				if(_b_attribute_skin)
                {
					SC_SaveManager.saveContainer.shop.s_head_accessory = _skin_button.cl_buyable_item.s_unique_name;
					SC_SaveManager.saveContainer.shop.b_is_wearing_special_clothes = false;
				}
				break;
			case SO_Shop.CL_BuyableItem.e_buyableType.special_clothes:
				if(SC_SaveManager.saveContainer.shop.li_special_clothes.Contains(_skin_button.cl_buyable_item.s_unique_name) == false)
				{
					SC_SaveManager.saveContainer.shop.li_special_clothes.Add(_skin_button.cl_buyable_item.s_unique_name);
				}
				if(_b_attribute_skin)
                {
					SC_SaveManager.saveContainer.shop.s_special_clothes = _skin_button.cl_buyable_item.s_unique_name;
					SC_SaveManager.saveContainer.shop.b_is_wearing_special_clothes = true;
				}
				break;
			case SO_Shop.CL_BuyableItem.e_buyableType.rope_accessories:
				if(SC_SaveManager.saveContainer.shop.li_rope_accessories.Contains(_skin_button.cl_buyable_item.s_unique_name) == false)
				{
					SC_SaveManager.saveContainer.shop.li_rope_accessories.Add(_skin_button.cl_buyable_item.s_unique_name);
				}
				if(_b_attribute_skin)
                {
					SC_SaveManager.saveContainer.shop.s_rope_accessories = _skin_button.cl_buyable_item.s_unique_name;
				}
				break;
			case SO_Shop.CL_BuyableItem.e_buyableType.dances:
				if(SC_SaveManager.saveContainer.shop.li_dances.Contains(_skin_button.cl_buyable_item.s_unique_name) == false)
				{
					SC_SaveManager.saveContainer.shop.li_dances.Add(_skin_button.cl_buyable_item.s_unique_name);
				}
				if(_b_attribute_skin)
                {
					SC_SaveManager.saveContainer.shop.s_dances = _skin_button.cl_buyable_item.s_unique_name;
				}
				break;
		}

		_skin_button.BuySkin();
		SC_SaveManager.Save();
	}

    /// <summary>
    /// Charges the random price of the current page's tab. StartCoroutine runs the coroutine up to
    /// its first yield immediately, so the animation flag is already set when this method returns
    /// and a second call is refused.
    /// </summary>
    public void BuyRandomSkin(SC_SkinButton _skin_button)
    {
        if(b_random_animation_is_playing == false && GameManager.Instance.currentCoins >= so_shop.tab_buttons[i_cur_page_id].i_random_buy_price)
    	{
    		GameManager.Instance.SpendCoins(so_shop.tab_buttons[i_cur_page_id].i_random_buy_price);


    		// Stopping by name first ensures a single running roll.
    		StopCoroutine("RandomSkinCoroutine");
    		StartCoroutine("RandomSkinCoroutine");

			if(OnBuySkin != null)
				OnBuySkin();
    	}

	}

	/// <summary>
	/// Plays a video only when UIManager.Instance.flag is true; the reward and the button re-enable
	/// happen only if the callback reports the video as complete.
	/// </summary>
	public void OnClickEarnMoneyWithAds()
	{
		if (UIManager.Instance.flag) 
		{
			SdkSystem.Instance.ShowVideo(delegate (bool isComplete) {
				if (isComplete)
				{
					SuccessEarnMoney();
					UIManager.Instance.enableWatchVidioButton();
				}
			});
		}
	}

	/// <summary>
	/// Plays the coin animation, adds a fixed 250 coins and saves.
	/// </summary>
	private void SuccessEarnMoney()
	{
		CoinAnimation.LaunchCoinAnimation();
		GameManager.Instance.CollectCoins(250);
        SC_SaveManager.Save();
	}

	/// <summary>
	/// Collects the page's Buyable skins and deselects all of them, then picks a target index r and
	/// runs count*3 + r steps so the highlight makes three full loops and stops on r. Example: 4
	/// buyables and r = 2 give 14 steps, i runs 0 through 14, and 14 % 4 = 2 lands on the target.
	/// Each step unselects the previous index and selects the current one.
	/// </summary>
	private IEnumerator RandomSkinCoroutine()
	{
		b_random_animation_is_playing = true;

		// store skins into a list
    	int page_id = i_cur_page_id;

    	// Page is captured once; tab clicks are blocked during the roll anyway.
    	List<SC_SkinButton> _li_skins_butons = new List<SC_SkinButton>();

		for (var currentSkinSlot = 0; currentSkinSlot < store_pages[page_id].skin_buttons.Length; currentSkinSlot++)
		{
			// Unselect all skins
    		store_pages[page_id].skin_buttons[currentSkinSlot].SelectSkin(false);

    		// Save only buyables
    		if(store_pages[page_id].skin_buttons[currentSkinSlot].cl_buyable_item.buyable_status == SO_Shop.CL_BuyableItem.e_buyableStatus.Buyable)
    		{
    			_li_skins_butons.Add(store_pages[page_id].skin_buttons[currentSkinSlot]);
    		}
		}

		// With no buyable skins left, nothing is granted and the flag is simply cleared.
		if(_li_skins_butons.Count > 0)
		{
	    	// Skins animation

	    	int i_buy_skin_index = UnityEngine.Random.Range(0, _li_skins_butons.Count);

	    	// With at least one buyable skin this is at least 3, so the progress ratio below never
	    	// divides by zero.
	    	int _i_animation_steps = _li_skins_butons.Count * 3 + i_buy_skin_index;

			for(int i = 0; i <= _i_animation_steps; i++)
			{

				if(i > 0)
				{
					_li_skins_butons[((i-1) % _li_skins_butons.Count)].SelectSkin(false);
				}

				_li_skins_butons[i % _li_skins_butons.Count].SelectSkin(true);

				// The curve maps progress from 0 to 1 onto a wait between 0.1 and 0.25 seconds,
				// which sets how the highlight speeds up or slows down.
				yield return new WaitForSeconds(Mathf.Lerp(0.1f, 0.25f, ac_random_skin_animation.Evaluate((float)i/(float)_i_animation_steps)));
			}

			// Grants and equips the landed skin, applies it to the character, selects its button
			// and points the buy button at it.
			ReceiveSkin(_li_skins_butons [_i_animation_steps % _li_skins_butons.Count], true);

			ChangeCurrentSkin(_li_skins_butons[_i_animation_steps % _li_skins_butons.Count].cl_buyable_item.buyable_type, _li_skins_butons[_i_animation_steps % _li_skins_butons.Count].cl_buyable_item.s_unique_name);
            SelectCurSkinButton(_li_skins_butons[_i_animation_steps % _li_skins_butons.Count]);

            // Set up Cur skin
            SetUpCurSkin(_li_skins_butons [_i_animation_steps % _li_skins_butons.Count].cl_buyable_item.buyable_type);	
		}

		b_random_animation_is_playing = false;

		// The granted skin is no longer Buyable, so the unlock button is re-evaluated for the same
		// page.
		PrepareUnlockButton();
	}

	/// <summary>
	/// Records and selects the given button without deselecting its neighbours; callers clear them
	/// first, as the click loop and the roll both do.
	/// </summary>
	public void SelectCurSkinButton(SC_SkinButton _cur_button)
	{
		// Find page
		int page_id = -1;

		for(int page = 0; page < store_pages.Length; page ++)
		{
			if(store_pages[page].buyable_type == _cur_button.cl_buyable_item.buyable_type)
			{
				page_id = page;
				break;
			}
		}

		if(page_id < 0)
			return;

		store_pages[page_id].cur_skin_button = _cur_button;
		store_pages[page_id].cur_skin_button.SelectSkin(true);
	}

	/// <summary>
	/// Selects the button whose item name matches and deselects the rest; if several match, the
	/// last one becomes current, and if none match, every button is deselected while
	/// cur_skin_button keeps its previous value.
	/// </summary>
	private void SelectCurSkinButton(SO_Shop.CL_BuyableItem.e_buyableType _buyable_type, string _cur_name)
	{
		// Find page
		int page_id = -1;

		for(int page = 0; page < store_pages.Length; page ++)
		{
			if(store_pages[page].buyable_type == _buyable_type)
			{
				page_id = page;
				break;
			}
		}

		if(page_id < 0)
			return;

		// select skin and deselect other skin		
		for (var currentSkinSlot = 0; currentSkinSlot < store_pages[page_id].skin_buttons.Length; currentSkinSlot++)
		{
			if(store_pages[page_id].skin_buttons[currentSkinSlot].cl_buyable_item.s_unique_name == _cur_name)
			{
        		store_pages[page_id].cur_skin_button = store_pages[page_id].skin_buttons[currentSkinSlot];
				store_pages[page_id].cur_skin_button.SelectSkin(true);
			}
			else
			{
        		store_pages[page_id].skin_buttons[currentSkinSlot].SelectSkin(false);
			}
		}
	}

	/// <summary>
	/// Configures only the button named "BuyButton" for the current skin of the first page with
	/// this type: hidden when the skin is not Buyable, otherwise can_buy or cant_buy by coins
	/// against the item value. There is one such button, so when several types are set up in a row,
	/// the last call that finds a current skin decides what it shows.
	/// </summary>
	private void SetUpCurSkin(SO_Shop.CL_BuyableItem.e_buyableType _buyable_type)
	{
		// Find page
		for(int x = 0; x < store_pages.Length; x ++)
		{
			if(store_pages[x].buyable_type == _buyable_type)
			{

				// Check if the new current skin is not null, if its null, the ramdom unlock is playing
				if(store_pages[x].cur_skin_button == null)
					return;

				foreach (var but in buy_buttons)
				{
					if(but.name == "BuyButton")
					{
						SC_SkinButton _cur = store_pages[x].cur_skin_button;
						if(_cur.cl_buyable_item.buyable_status != SO_Shop.CL_BuyableItem.e_buyableStatus.Buyable)
							but.SetUpButton(SC_BuyButton.e_buy_button_type.hidden, _cur);
						else if(GameManager.Instance.currentCoins >= _cur.cl_buyable_item.i_item_value)
							but.SetUpButton(SC_BuyButton.e_buy_button_type.can_buy, _cur);
						else
							but.SetUpButton(SC_BuyButton.e_buy_button_type.cant_buy, _cur);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the current button and unselects every skin on the page of the given type; used to
	/// drop the selection of clothing groups that cannot be worn at the same time.
	/// </summary>
	private void DeselectSkinButtons(SO_Shop.CL_BuyableItem.e_buyableType _type)
	{
		// Find page
		int page_id = -1;

		for(int page = 0; page < store_pages.Length; page ++)
		{
			if(store_pages[page].buyable_type == _type)
			{
				page_id = page;
				break;
			}
		}

		if(page_id < 0)
			return;

		store_pages[page_id].cur_skin_button = null;

		// select skin and deselect other skin		
		for (var currentSkinSlot = 0; currentSkinSlot < store_pages[page_id].skin_buttons.Length; currentSkinSlot++)
        {
        	store_pages[page_id].skin_buttons[currentSkinSlot].SelectSkin(false);
        }
	}

	/// <summary>
	/// Applies a named skin to the main character's SC_CharacterSkins, or to the rope for rope
	/// accessories, and clears the selection of the mutually exclusive clothing pages. The
	/// component is looked up on each call.
	/// </summary>
	public void ChangeCurrentSkin(SO_Shop.CL_BuyableItem.e_buyableType type, string _s_name)
	{
		SC_CharacterSkins character_skins = MainCharacter.Instance.GetComponent<SC_CharacterSkins>();
		switch(type)
		{
			case SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes:
				character_skins.SetNormalClothes(_s_name);
				DeselectSkinButtons(SO_Shop.CL_BuyableItem.e_buyableType.special_clothes);
				break;
			case SO_Shop.CL_BuyableItem.e_buyableType.head_accessories:
				character_skins.SetHeadAccessory(_s_name);
				DeselectSkinButtons(SO_Shop.CL_BuyableItem.e_buyableType.special_clothes);
				break;
			case SO_Shop.CL_BuyableItem.e_buyableType.special_clothes:
				character_skins.SetSpecialClothes(_s_name);
				DeselectSkinButtons(SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes);
				DeselectSkinButtons(SO_Shop.CL_BuyableItem.e_buyableType.head_accessories);
				break;
			case SO_Shop.CL_BuyableItem.e_buyableType.dances:
				{
					character_skins.SetDance(_s_name);
					break;
				}
			case SO_Shop.CL_BuyableItem.e_buyableType.rope_accessories:
				RopeManager.Instance.SetRopeSkin(_s_name);
				break;
		}
	}

	/// <summary>
	/// Requires Awake to have filled buy_buttons. The tab index fixes the type: 0 normal clothes, 1
	/// dances, 2 head accessories, 3 rope accessories, 4 special clothes, so the shop asset's tab
	/// order must follow it. Skin buttons are placed under the first child of each content page,
	/// and the saved equipment is applied half a second later through loadskin.
	/// </summary>
	public void InitStore()
	{
        Debug.Log("step111");
        store_pages = new CL_StorePages[so_shop.tab_buttons.Length]; 
		tab_buttons = new SC_TabButton[so_shop.tab_buttons.Length];

		// Tabs
		for(int x = 0; x < so_shop.tab_buttons.Length; x ++)
		{
			// Create Tab button
			var button_tab = Instantiate(go_ButtonTabPrefab, t_ButtonTabsParent).GetComponent<SC_TabButton>();

			// Create Content tab
			var content_tab = Instantiate(go_ContentTabPrefab, t_ContentTabsParent).transform;


			// Init tab button
			button_tab.Init(so_shop.tab_buttons[x], x == 0, OnTabButtonClick, content_tab);
			tab_buttons[x] = button_tab;

			// Prepare tab skins
			CL_StorePages new_store_page = new CL_StorePages();

            // Set the tab transform in the store page
            new_store_page.t_content_tab = content_tab;

			// Assigns each page its type and items by tab index, not by anything read from the tab
			// entry itself.
			switch(x)
			{
				case 0:
					content_tab.name = "content_normal_clothes";
					new_store_page.skin_buttons = GenerateBuyables(so_shop.normal_clothes, content_tab.GetChild(0),SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes);
					new_store_page.buyable_type = SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes;
					break;
				case 1:
					content_tab.name = "content_dances";
					new_store_page.skin_buttons = GenerateBuyables(so_shop.dances, content_tab.GetChild(0), SO_Shop.CL_BuyableItem.e_buyableType.dances);
					new_store_page.buyable_type = SO_Shop.CL_BuyableItem.e_buyableType.dances;
					break;
				case 2:
					content_tab.name = "content_head_accessories";
					new_store_page.skin_buttons = GenerateBuyables(so_shop.head_accessories, content_tab.GetChild(0), SO_Shop.CL_BuyableItem.e_buyableType.head_accessories);
					new_store_page.buyable_type = SO_Shop.CL_BuyableItem.e_buyableType.head_accessories;
					break;
				case 3:
					content_tab.name = "content_rope_accessories";
					new_store_page.skin_buttons = GenerateBuyables(so_shop.rope_accessories, content_tab.GetChild(0), SO_Shop.CL_BuyableItem.e_buyableType.rope_accessories);
					new_store_page.buyable_type = SO_Shop.CL_BuyableItem.e_buyableType.rope_accessories;
					break;
				case 4:
					content_tab.name = "content_special_clothes";
					new_store_page.skin_buttons = GenerateBuyables(so_shop.special_clothes, content_tab.GetChild(0), SO_Shop.CL_BuyableItem.e_buyableType.special_clothes);
					new_store_page.buyable_type = SO_Shop.CL_BuyableItem.e_buyableType.special_clothes;
					break;
			}

			store_pages[x] = new_store_page;

			// Only the first page starts visible, matching the tab initialised as on.
			content_tab.gameObject.SetActive(x == 0);
		}

		// The unlock button receives only the random-buy callback and the buy button only the
		// single-skin callback.
		foreach (var but in buy_buttons)
		{
			if(but.name == "UnlockButton")
			{
				but.Init(BuyRandomSkin, null);
			}
			else if(but.name == "BuyButton")
			{
				but.Init(null, BuySkin);
			}
		}


        Invoke("loadskin", 0.5f);

	}

    private void loadskin() {
        LoadOnlySavedSkins();
	}

	/// <summary>
	/// Reapplies equipped skins from the save: normal clothes and head accessory, or special
	/// clothes when the flag says they are worn, then dance and rope. Each type is applied to the
	/// character, its button is selected and the buy button is set up for it.
	/// </summary>
	private void LoadOnlySavedSkins()
	{
        if (!SC_SaveManager.saveContainer.shop.b_is_wearing_special_clothes)
        {
            Debug.Log("clothes1");
            ChangeCurrentSkin(SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes, SC_SaveManager.saveContainer.shop.s_normal_clothes);
            ChangeCurrentSkin(SO_Shop.CL_BuyableItem.e_buyableType.head_accessories, SC_SaveManager.saveContainer.shop.s_head_accessory);

            SelectCurSkinButton(SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes, SC_SaveManager.saveContainer.shop.s_normal_clothes);
            SelectCurSkinButton(SO_Shop.CL_BuyableItem.e_buyableType.head_accessories, SC_SaveManager.saveContainer.shop.s_head_accessory);

            // Set up Cur skin
            SetUpCurSkin(SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes);
            SetUpCurSkin(SO_Shop.CL_BuyableItem.e_buyableType.head_accessories);
        }
        else
        {
            ChangeCurrentSkin(SO_Shop.CL_BuyableItem.e_buyableType.special_clothes, SC_SaveManager.saveContainer.shop.s_special_clothes);
            SelectCurSkinButton(SO_Shop.CL_BuyableItem.e_buyableType.special_clothes, SC_SaveManager.saveContainer.shop.s_special_clothes);
            
            // Set up Cur skin
            SetUpCurSkin(SO_Shop.CL_BuyableItem.e_buyableType.special_clothes);
        }

		ChangeCurrentSkin(SO_Shop.CL_BuyableItem.e_buyableType.dances, SC_SaveManager.saveContainer.shop.s_dances);
		SelectCurSkinButton(SO_Shop.CL_BuyableItem.e_buyableType.dances, SC_SaveManager.saveContainer.shop.s_dances);
        SetUpCurSkin(SO_Shop.CL_BuyableItem.e_buyableType.dances);

		ChangeCurrentSkin(SO_Shop.CL_BuyableItem.e_buyableType.rope_accessories, SC_SaveManager.saveContainer.shop.s_rope_accessories);
		SelectCurSkinButton(SO_Shop.CL_BuyableItem.e_buyableType.rope_accessories, SC_SaveManager.saveContainer.shop.s_rope_accessories);
        SetUpCurSkin(SO_Shop.CL_BuyableItem.e_buyableType.rope_accessories);

	}


	/// <summary>
	/// Instantiates one skin button per item, and each button gets the object returned by
	/// CloneItem(_type). Only that object's status is set to Bought, when its name appears in the
	/// saved owned list for the type.
	/// </summary>
	private SC_SkinButton[] GenerateBuyables(SO_Shop.CL_BuyableItem[] _buyables, Transform _t_parent, SO_Shop.CL_BuyableItem.e_buyableType _type)
	{
		SC_SkinButton[] new_tab_skins = new SC_SkinButton[_buyables.Length];

        // May add a default entry to the saved list before the ownership check runs.
        List<string> saved_skins = Get_saved_skins(_type);

		// Generate buttons
		for(int x = 0; x < _buyables.Length; x ++)
		{
			// Create Tab button
			var button_skin = Instantiate(go_ButtonSkinPrefab, _t_parent).GetComponent<SC_SkinButton>();

			// Clone buyable item
			SO_Shop.CL_BuyableItem cl_buyable_clon = _buyables[x].CloneItem(_type);

            if (saved_skins.Contains(cl_buyable_clon.s_unique_name))
            {
                cl_buyable_clon.buyable_status = SO_Shop.CL_BuyableItem.e_buyableStatus.Bought;
            }
            
            // Init tab button
            button_skin.Init(cl_buyable_clon, OnSkinButtonCLick);

			new_tab_skins[x] = button_skin;
		}

		return new_tab_skins;
	}

    /// <summary>
    /// Returns the saved owned list for the type itself, so later additions go straight into the
    /// save container. For every type except special clothes, an empty list first receives one
    /// default name, so that item starts out owned; the seeded entry is saved only by a later Save
    /// call.
    /// </summary>
    private List<string> Get_saved_skins(SO_Shop.CL_BuyableItem.e_buyableType _type)
    {
        switch (_type)
        {
            case SO_Shop.CL_BuyableItem.e_buyableType.normal_clothes:
                if (SC_SaveManager.saveContainer.shop.li_normal_clothes.Count == 0)
                {
                    SC_SaveManager.saveContainer.shop.li_normal_clothes.Add("Liam_Tshirt");
                }
                return SC_SaveManager.saveContainer.shop.li_normal_clothes;
            case SO_Shop.CL_BuyableItem.e_buyableType.special_clothes:
                return SC_SaveManager.saveContainer.shop.li_special_clothes;
            case SO_Shop.CL_BuyableItem.e_buyableType.head_accessories:
                if (SC_SaveManager.saveContainer.shop.li_head_accessory.Count == 0)
                {
                    SC_SaveManager.saveContainer.shop.li_head_accessory.Add("Liam_Hair");
                }
                return SC_SaveManager.saveContainer.shop.li_head_accessory;
            case SO_Shop.CL_BuyableItem.e_buyableType.rope_accessories:
                if (SC_SaveManager.saveContainer.shop.li_rope_accessories.Count == 0)
                {
                    SC_SaveManager.saveContainer.shop.li_rope_accessories.Add("noir_defaut");
                }
                return SC_SaveManager.saveContainer.shop.li_rope_accessories;
            case SO_Shop.CL_BuyableItem.e_buyableType.dances:
                if (SC_SaveManager.saveContainer.shop.li_dances.Count == 0)
                {
                    SC_SaveManager.saveContainer.shop.li_dances.Add("Hip Hop Dancing (1)");
                }
                return SC_SaveManager.saveContainer.shop.li_dances;
            default:
                return null;
        }
    }
}
