using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SC_SkinButton : MonoBehaviour
{
    #region Editor Settings
    [SerializeField]
    private Image img_overlay = null;
    [SerializeField]
    private Image img_icon = null;
    [SerializeField]
    private Sprite[] spr_overlays = null;
    [SerializeField]
    private AnimationCurve ac_bob = null;
    [SerializeField]
    private Material mat_grey = null;
    #endregion

    [HideInInspector]
    public SO_Shop.CL_BuyableItem cl_buyable_item = null;


    #region MonoBehaviour Callbacks
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {        
        
    }
    #endregion

    /// <summary>
    /// Initialisation of skin buttons
    /// </summary>
    /// <param name="_item"> Skin item reference </param>
    /// <param name="_action"> Skin button action reference </param>
    public void Init(SO_Shop.CL_BuyableItem _item, System.Action<SC_SkinButton> _action)
    {
        cl_buyable_item = _item;

        // Only Buyable and Bought are handled: overlay 0 is the buyable look and overlay 1 the
        // bought look, so spr_overlays needs at least two entries.
        switch(cl_buyable_item.buyable_status)
        {
            case(SO_Shop.CL_BuyableItem.e_buyableStatus.Buyable):
                GetComponent<Image>().sprite = spr_overlays[0];
                // The grey material marks an icon that is not yet owned.
                img_icon.material = mat_grey;
                break;
            case (SO_Shop.CL_BuyableItem.e_buyableStatus.Bought):
                GetComponent<Image>().sprite = spr_overlays[1];
                img_icon.material = null;
                break;
        }

        img_icon.sprite = cl_buyable_item.spr_icon;


        EventTrigger.Entry _entry = new EventTrigger.Entry();
        _entry.eventID = EventTriggerType.PointerClick;
        // Each Init call adds another click entry, so calling Init twice on one button runs the
        // action twice per click.
        _entry.callback.AddListener((_eventData) =>
        {
            _action(this);

            // Stopping by name before restarting keeps a single bounce running, so fast clicks
            // restart the curve instead of stacking scales.
            StopCoroutine("BobCoroutine");
            StartCoroutine("BobCoroutine");
        });

        GetComponent<EventTrigger>().triggers.Add(_entry);

    }

    /// <summary>
    /// Buys a specific skin
    /// </summary>
    public void BuySkin()
    {
        cl_buyable_item.buyable_status = SO_Shop.CL_BuyableItem.e_buyableStatus.Bought;

        GetComponent<Image>().sprite = spr_overlays[1];
        img_icon.material = null;

        SC_SoundManager.PlaySoundEffect("unlockSkin", 0.5f);

        // A coroutine cannot start on an inactive object, so a purchase while hidden only updates
        // status and visuals.
        if (gameObject.activeInHierarchy)
        {
            StopCoroutine("BobCoroutine");
            StartCoroutine("BobCoroutine");
        }
    }


    /// <summary>
    /// Coroutine that makes the button bounce when clicked
    /// </summary>
    /// <returns></returns>
    IEnumerator BobCoroutine()
    {
        // The curve is sampled over 0 to 1 across 0.2 s, e.g. 0.1 s in reads ac_bob at 0.5, and
        // its value is the uniform scale.
        float _f_start_time = Time.timeSinceLevelLoad;
        float _f_duration = 0.2f;

        while(Time.timeSinceLevelLoad < _f_start_time + _f_duration)
        {
            float _f_bob_value = ac_bob.Evaluate((Time.timeSinceLevelLoad - _f_start_time)/_f_duration);

            transform.localScale = new Vector3(_f_bob_value, _f_bob_value, _f_bob_value);

            yield return null;
        }

        // The last sample usually lands before the curve's end, so scale is snapped back to one.
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Overlay behaviour for the selection
    /// </summary>
    /// <param name="_b"> If the button is selected </param>
    public void SelectSkin(bool _b)
    {
        // Selection only toggles the overlay; ownership visuals are set in Init and BuySkin.
        img_overlay.enabled = _b;
    }
}
