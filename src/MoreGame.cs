/*
 * Once at Start, shows this button and wires it to SdkSystem.Instance.OpenMoreGame only when the
 * SDK channel name equals "1007"; otherwise hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreGame : MonoBehaviour
{
    void Start()
    {
        if(SdkSystem.Instance.GetChannelName() == "1007")
        {
            gameObject.SetActive(true);
            Button b = gameObject.GetComponent<Button>();
            b.onClick.AddListener(SdkSystem.Instance.OpenMoreGame);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
