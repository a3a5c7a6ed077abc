/*
 * Sets up a reward card: tints the background, then shows either the skin panel with the given
 * sprite or the coin panel with the count as text, hiding the other panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class spinagain : MonoBehaviour
{
    public GameObject SkinPanel;
    public GameObject CoinPanel;
    public Image BackGroundSprite;

    public void setupCollectObject(Color color, bool isSkinReward, int coinCount = 0, Sprite skinSprite = null)
    {
        BackGroundSprite.color = color;
        if (isSkinReward)
        {
            SkinPanel.SetActive(true);
            CoinPanel.SetActive(false);
            // GetComponentInChildren checks the panel itself first, so an Image on the panel
            // object would take the sprite instead of a child's.
            SkinPanel.GetComponentInChildren<Image>().sprite = skinSprite;
        }
        else
        {
            SkinPanel.SetActive(false);
            CoinPanel.SetActive(true);
            CoinPanel.GetComponentInChildren<Text>().text = coinCount + "";
        }
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
