/*
 * Tab button for the shop. Init sets its icons and its on/off state, adds a click handler to the
 * attached EventTrigger that passes this button to a callback, and stores the content panel the
 * tab controls. SetTabOn then shows the on or off visuals and shows or hides that content to
 * match.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SC_TabButton : MonoBehaviour
{

    #region Fields

    [SerializeField] private GameObject go_parent_on = null;
    [SerializeField] private GameObject go_parent_off = null;
    [SerializeField] private Image img_background_on = null;
    [SerializeField] private Image img_background_off = null;
    [SerializeField] private Image img_icon_on = null;
    [SerializeField] private Image img_icon_off = null;
    private Transform t_content;

    #endregion

    #region Methods

    void Awake()
    {
        
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init(SO_Shop.CL_TabButton _cl_tab_button, bool _b_isActive, System.Action<SC_TabButton> _action, Transform _content)
    {
        img_icon_on.sprite = _cl_tab_button.spr_Icon_On;
        img_icon_off.sprite = _cl_tab_button.spr_Icon_Off;

        go_parent_on.SetActive(_b_isActive);
        go_parent_off.SetActive(!_b_isActive);




        EventTrigger.Entry _entry = new EventTrigger.Entry();

        _entry.eventID = EventTriggerType.PointerClick;

        _entry.callback.AddListener((_in_data) => { _action(this); });
        // Needs an EventTrigger on the same GameObject. Each Init call adds another click entry,
        // so calling Init twice runs the callback twice per click.
        this.GetComponent<EventTrigger>().triggers.Add(_entry);

        t_content = _content;
    }


    public void SetTabOn(bool _b)
    {
        go_parent_on.SetActive(_b);
        go_parent_off.SetActive(!_b);

        // t_content is assigned only in Init, so SetTabOn must be called after Init.
        t_content.gameObject.SetActive(_b);
    }

    #endregion
}
