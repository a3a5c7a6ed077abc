// Scene 2: the shop screen, its five tabs (built from prefabs by SC_ShopScreen.InitStore), the
// unlock/buy buttons, the 250-coins video button, the notification badge and the shop camera.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Item = SO_Shop.CL_BuyableItem;

public static class ShopScene
{
    public static void Build()
    {
        var shop = Kit.Add<SC_ShopScreen>("ShopCanvas");
        shop.gameObject.AddComponent<Canvas>();
        var screen = Kit.Ui<RectTransform>("ShopScreen", shop.transform);
        Kit.Set(shop, "t_screenshop", screen);
        Kit.Loc("ShopTitle", screen, 3);
        Kit.Set(shop, "t_ButtonTabsParent", Kit.Ui<RectTransform>("ShopTabs", screen));
        Kit.Set(shop, "t_ContentTabsParent", Kit.Ui<RectTransform>("ShopContents", screen));
        Kit.Button("CloseShopButton", screen, () => shop.Show_ShopScreen(false));
        var earnCoins = Kit.Button("EarnCoinsWithAdButton", screen, shop.OnClickEarnMoneyWithAds).gameObject;
        // The "+250" text is a literal here, matching the 250-coin video reward.
        Kit.Label("EarnCoinsWithAdText", earnCoins.transform, "+250");
        // UIManager (scene 1, built before this one) shows and hides it by video, as the double-coins button.
        earnCoins.SetActive(false);
        // Null when scene 1 has not been built; in that case the button is only kept hidden here.
        if (MainUiScene.uiManager != null)
        {
            Object.Destroy(MainUiScene.uiManager._shopGetCOINS); // Kit.Fill's placeholder
            // UIManager and GameManager then share this one object.
            MainUiScene.uiManager._shopGetCOINS = WorldScene.gameManager._shopGetCOINS = earnCoins;
        }
        BuyButton("UnlockButton", screen);
        // Unlock starts visible and Buy starts hidden.
        BuyButton("BuyButton", screen).gameObject.SetActive(false);
        // The badge sits on the start screen's shop button (scene 1, built before this one).
        var shopButton = MainUiScene.uiManager == null ? null : ((Transform)Kit.Get(MainUiScene.uiManager, "startScreen")).Find("ShopButton");
        // Without a UIManager, the badge falls back to the shop canvas.
        var badge = Kit.Ui<Image>("ShopNotification", shopButton ?? shop.transform);
        Kit.Label("ShopNotificationCount", badge.transform);
        Kit.Set(shop, "go_notification_Object", badge.gameObject);
        shop.camera_shop = Kit.Add<Camera>("ShopCamera", null, new Vector3(-2.5f, 22f, -125f));

        var tab = Kit.Ui<SC_TabButton>("ShopTab", null);
        tab.gameObject.AddComponent<EventTrigger>();
        Kit.Set(shop, "go_ButtonTabPrefab", Kit.Prefab(Kit.Fill(tab).gameObject));
        var content = Kit.Ui<RectTransform>("ShopContent", null);
        Kit.Ui<RectTransform>("Grid", content);
        Kit.Set(shop, "go_ContentTabPrefab", Kit.Prefab(content.gameObject));
        var skin = Kit.Ui<Image>("SkinButton", null).gameObject.AddComponent<SC_SkinButton>();
        skin.gameObject.AddComponent<EventTrigger>();
        // Overlay order matters: index 0 is buyable and index 1 is bought.
        Kit.Set(skin, "spr_overlays", new[] { new Sprite { name = "SkinBuyable" }, new Sprite { name = "SkinBought" } });
        Kit.Set(skin, "ac_bob", AnimationCurve.EaseInOut(0, 1.2f, 1, 1));
        Kit.Set(shop, "go_ButtonSkinPrefab", Kit.Prefab(Kit.Fill(skin).gameObject));
        Kit.Set(shop, "ac_random_skin_animation", AnimationCurve.Linear(0, 0, 1, 1));

        // Tab order is InitStore's: normal clothes, dances, head accessories, rope, special clothes.
        var so = Kit.Asset<SO_Shop>("ShopDatas");
        // One price per tab, with the index following InitStore's tab order.
        int[] prices = { 500, 750, 500, 1000, 1500 };
        so.tab_buttons = prices.Select((p, i) => new SO_Shop.CL_TabButton { spr_Icon_On = new Sprite { name = "TabOn" + i }, spr_Icon_Off = new Sprite { name = "TabOff" + i }, i_random_buy_price = p }).ToArray();
        so.normal_clothes = Items(WorldScene.normalClothes, prices[0]);
        so.dances = Items(WorldScene.dances, prices[1]);
        so.head_accessories = Items(WorldScene.headAccessories, prices[2]);
        so.rope_accessories = Items(WorldScene.ropeSkins, prices[3]);
        so.special_clothes = Items(WorldScene.specialClothes, prices[4]);
        Kit.Set(shop, "so_shop", so);
    }

    /// <summary>
    /// Each item is worth twice its tab price: normal clothes at 500 give 1000, and rope at 1000
    /// gives 2000.
    /// </summary>
    static Item[] Items(string[] names, int price) => names.Select(n => new Item { s_unique_name = n, spr_icon = new Sprite { name = n }, i_item_value = price * 2 }).ToArray();

    static SC_BuyButton BuyButton(string name, Transform parent)
    {
        var b = Kit.Button(name, parent, null).gameObject.AddComponent<SC_BuyButton>();
        Kit.Set(b, "txt_buyValue", Kit.Label(name + "Price", b.transform));
        // Needs a child named Image under the button. If Find returns null, GetComponent throws
        // NullReferenceException.
        b.icon = b.transform.Find("Image").GetComponent<Image>();
        // Each call makes a new grey material.
        b.GreyShaderMat = Kit.Mat("GreyShader", Color.grey);
        return b;
    }
}
