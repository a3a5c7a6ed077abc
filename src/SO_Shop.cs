/*
 * A ScriptableObject asset, created from the Shop/ShopDatas menu, holding the shop's tab buttons
 * and five arrays of buyable items, one per category. Each item carries a unique name, icon and
 * value, plus type and status fields hidden from the inspector. CloneItem copies an item and
 * stamps it with the category type.
 */
using UnityEngine;

/// <summary>
/// Shop SO
/// </summary>
[CreateAssetMenu(fileName = "ShopDatas", menuName = "Shop/ShopDatas")]
public class SO_Shop : ScriptableObject
{
    #region Editor settings
    [Header("Menu Tabs")]
    public CL_TabButton[] tab_buttons = null;
    [Header("Normal clothes")]
    public CL_BuyableItem[] normal_clothes = null;
    [Header("Head accessories")]
    public CL_BuyableItem[] head_accessories = null;
    [Header("Dances")]
    public CL_BuyableItem[] dances = null;
    public CL_BuyableItem[] rope_accessories = null;
    public CL_BuyableItem[] special_clothes = null;
    #endregion

    #region Serialized class
    /// <summary>
    /// Tabs
    /// </summary>
    [System.Serializable]
    public class CL_TabButton
    {
        public Sprite spr_Icon_On = null;
        public Sprite spr_Icon_Off = null;
        /// <summary>
        /// Price for a random purchase from this tab.
        /// </summary>
        public int i_random_buy_price = 0;
    }


    /// <summary>
    /// Buyable items
    /// </summary>
    [System.Serializable]
    public class CL_BuyableItem
    {
        public string s_unique_name = null;
        public Sprite spr_icon = null;
        public int i_item_value = 0;

        /// <summary>
        /// Hidden in the inspector but still serialized. The type and status are set in code rather
        /// than authored.
        /// </summary>
        [HideInInspector]
        public e_buyableType buyable_type = default;
        [HideInInspector]
        public e_buyableStatus buyable_status = default;

        /// <summary>
        /// The status is not copied, so every clone starts at the default Buyable (0).
        /// </summary>
        public CL_BuyableItem CloneItem(e_buyableType _type)
        {
            return new CL_BuyableItem()
            {
                s_unique_name = this.s_unique_name,
                spr_icon = this.spr_icon,
                i_item_value = this.i_item_value,
                buyable_type = _type
            };
        }

        public enum e_buyableStatus
        {
            Buyable = 0,
            Bought = 1
        }
        /// <summary>
        /// The values 0 to 4 follow the order of the five item arrays and share their names.
        /// </summary>
        public enum e_buyableType
        {
            normal_clothes = 0,
            head_accessories = 1,
            dances = 2,
            rope_accessories = 3,
            special_clothes = 4
        }
    }
    #endregion
}
