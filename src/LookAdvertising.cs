/*
 * A button that publishes itself through a static Instance set in Awake and starts hidden. Its
 * clicks go to SdkSystem.Instance.CheckBigNative, and OpenButton shows it only while the SDK's big
 * native flag is set.
 */
using UnityEngine;
using UnityEngine.UI;


public class LookAdvertising : MonoBehaviour
{
    static LookAdvertising instance;
    public static LookAdvertising Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Start runs after Awake, so any OpenButton call made before this point is overridden by
        // this hide.
        gameObject.SetActive(false);
        Button b = gameObject.GetComponent<Button>();
        b.onClick.AddListener(SdkSystem.Instance.CheckBigNative);
    }

    public void OpenButton()
    {
        if(SdkSystem.Instance.GetBigNativeFlag())
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

}
