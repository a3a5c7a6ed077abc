/*
 * A shop buy button. Init attaches one click handler: the random-buy callback if one is given,
 * otherwise the specific-buy callback. SetUpButton sets the price text, stores the target skin
 * button or a page id, and sets visibility and interactivity from the state. The handlers read
 * cur_skin_button when clicked, so a later SetUpButton retargets the click without rewiring. Each
 * Init call adds another listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class SC_BuyButton : MonoBehaviour
{
    [SerializeField]
    private Text txt_buyValue = null;

    public enum e_buy_button_type
    {
        can_buy,
        cant_buy,
        hidden
    };

    private SC_SkinButton cur_skin_button = null;

    public Material GreyShaderMat;
    public Image icon = null;
    public int i_pageID;

    //Pour Init le bouton random sur le bon SkinButton
    public void Init(System.Action<SC_SkinButton> _randomBuy = null, System.Action<SC_BuyButton, SC_SkinButton> _specificBuy = null)
    {
        // When both callbacks are passed, only _randomBuy is wired; when both are null, no
        // listener is added.
        if (_randomBuy != null)
        {
            GetComponent<Button>().onClick.AddListener(() => _randomBuy(cur_skin_button));
        }
        else if (_specificBuy != null)
        {
            GetComponent<Button>().onClick.AddListener(() => _specificBuy(this, cur_skin_button));
        }
    }
    public void SetUpButton(e_buy_button_type _type, SC_SkinButton _skin_button = null, int _value = 0, int _i_page_ID = 0)
    {
        // With a skin button, the price comes from its item value, and _value and _i_page_ID are
        // ignored, so i_pageID keeps its previous value.
        if (_skin_button != null)
        {
            cur_skin_button = _skin_button;
            txt_buyValue.text = _skin_button.cl_buyable_item.i_item_value.ToString();
        }
        else
        {
            // Without a skin button, the target is cleared, so a click passes null to the
            // callback.
            cur_skin_button = null;
            txt_buyValue.text = _value.ToString();
            i_pageID = _i_page_ID;
        }

        switch (_type)
        {
            case e_buy_button_type.can_buy:
                gameObject.SetActive(true);
                GetComponent<Button>().interactable = true;
                if (icon != null)
                {
                    // A null material makes the Image fall back to its default UI material,
                    // undoing the GreyShaderMat used for cant_buy.
                    icon.material = null;
                }
                break;
            case e_buy_button_type.cant_buy:
                gameObject.SetActive(true);
                GetComponent<Button>().interactable = false;
                if (icon != null)
                {
                    icon.material = GreyShaderMat;
                }
                break;
            // hidden, and any other value, deactivates the whole button.
            default:
                gameObject.SetActive(false);
                break;
        }

    }

    private void Start()
    {

    }

    private void Update()
    {

    }
}
