/*
 * Runs a reward wheel. OnEnable resets the panel and picks the skin prize. SelectRandomReward
 * rolls 0–99 into four sectors of 25, 25, 30 and 20 percent and starts Spin toward the chosen
 * sector. Spin then calls claimRewardSpinner, which either grants coins or opens the new-skin
 * panel, a path that UnlockSkin completes. The first spin is free; Success offers a second one
 * after a rewarded video, and that second roll is redrawn until it leaves the first sector. After
 * the second reward, the panel closes with a delay and the daily reward is tried. randomValue,
 * Intervalnumber, coinToWin, IsSkinReward, disableMask and secondSpin carry state from selection
 * to claim.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;


public class WheelOfFortuneManager : MonoBehaviour
{
    public GameObject Spinner;
    public float spinDuration;

    public Text GreenCoinValue;
    public Text YellowCoinValue1;
    public Text YellowCoinValue2;
    public Text BlueCoinValue;

    public GameObject BlueRewardPanelCoin;
    public GameObject BlueRewardPanelSkin;

    public bool secondSpin;
    public int numberTurnBeforeStop;

    public Button SpinButton;
    public Button SpinAgainButton;

    public int CoinValueGreen;
    public int CoinValueYellow;
    public int CoinValueBlue;

    public GameObject NewSkinPanel;
    public Image SkinIcon;
    public Image SkinRewardIcon;

    private bool AllSkinUnlock;

    public int indexSkinToUnlock;

    /// <summary>
    /// Set during selection and paid out in claimRewardSpinner. It stays 0 for a skin prize.
    /// </summary>
    private int coinToWin;
    private bool IsSkinReward;

    public GameObject DisableMask1;
    public GameObject DisableMask2;
    public GameObject DisableMask3;
    public GameObject DisableMask4;

    public SC_SkinButton skinbutton;

    public AnimationCurve animCurve;

    private GameObject disableMask;

    private int randomValue;

    public Transform nothanks;

    Coroutine noThanksFade;

    public GameObject Noadtext;
    
    /// <summary>
    /// Only the green and yellow labels are filled here; the blue label is set in RewardSkinSetup
    /// when no skin is available.
    /// </summary>
    void Start()
    {
        YellowCoinValue1.text = CoinValueYellow + "";
        YellowCoinValue2.text = CoinValueYellow + "";
        GreenCoinValue.text = CoinValueGreen + "";
    }


    /// <summary>
    /// Sector centres in degrees. A spin stops within -30 to +29 degrees of the chosen centre.
    /// </summary>
    public int YellowRewardDegrees1 = 90;
    public int BleuRewardDegrees = 180;
    public int YellowRewardDegrees2 = 270;
    public int GreenRewardDegrees = 360;

    //permet de definir quel valeurs doivent apparaitre
    private Vector2 Intervalnumber = Vector2.zero;


    /// <summary>
    /// Keeps the wheel's z angle between spins, so the next spin starts from this stored value.
    /// </summary>
    private Vector3 angles = Vector3.zero;


    private void OnEnable()
    {
        // Runs on every opening and returns the panel to the first-spin state. The skin prize is
        // re-evaluated before the panels are reset.
        RewardSkinSetup();
        secondSpin = false;
        SpinAgainButton.gameObject.SetActive(false);
        SpinButton.gameObject.SetActive(true);
        nothanks.gameObject.SetActive(false);
        NewSkinPanel.SetActive(false);
        Spinner.transform.eulerAngles = Vector3.zero;
        DisableMask1.SetActive(false);
        DisableMask2.SetActive(false);
        DisableMask3.SetActive(false);
        DisableMask4.SetActive(false);
    }

    private void RewardSkinSetup()
    {
        // The loop does not stop at the first match, so the last Buyable skin on store page 3
        // becomes the prize. skinbutton is cleared first, so a skin bought since an earlier
        // opening is not offered again.
        skinbutton = null;
        // Store page 3 must exist. With no Buyable skin, the blue sector pays CoinValueBlue coins
        // instead.
        SC_SkinButton[] pageSkinButtons = SC_ShopScreen.Instance.store_pages[3].skin_buttons;
        foreach (SC_SkinButton button in pageSkinButtons)
        { 
            if (button.cl_buyable_item.buyable_status == SO_Shop.CL_BuyableItem.e_buyableStatus.Buyable)
            {
                SkinRewardIcon.sprite = button.cl_buyable_item.spr_icon;
                skinbutton = button;
                BlueRewardPanelCoin.SetActive(false);
                BlueRewardPanelSkin.SetActive(true);
            }
        }

        if (skinbutton == null)
        {
            AllSkinUnlock = true;
            BlueRewardPanelCoin.SetActive(true);
            BlueCoinValue.text = CoinValueBlue + "";
            BlueRewardPanelSkin.SetActive(false);
        }
    }

    public void AdRequest()
    {
    }

    public void Success()
    {
        // The video callback runs only when a video is available. A completed video spins again,
        // taking the second-spin path because secondSpin is already true; an incomplete video
        // hides SpinButton.
        if (SdkSystem.Instance.GetVideoFlag())
        {
            SdkSystem.Instance.ShowVideo(delegate(bool isComplete)
            {
                if (isComplete)
                {
                    SpinAgainButton.gameObject.SetActive(false);
                    SelectRandomReward();
                }
                else
                {
                    SpinButton.gameObject.SetActive(false);
                }
            });
        }
        else
        {
            // With no video available, a notice is shown for 0.2 s and no spin happens.
            Noadtext.SetActive(true);
            Invoke("hideNoadtext", 0.2f);
        }
    }

    void hideNoadtext()
    {
        Noadtext.SetActive(false);
    }

    public void SelectRandomReward()
    {
        if (!secondSpin)
        {
            SpinButton.gameObject.SetActive(false);
            randomValue = UnityEngine.Random.Range(0, 100);
        }
        else
        {
            SpinAgainButton.gameObject.SetActive(false);
            // noThanksFade was started by the first claim, before secondSpin became true.
            StopCoroutine(noThanksFade);
            nothanks.gameObject.SetActive(false);
            randomValue = UnityEngine.Random.Range(0, 100);

            while(randomValue >= Intervalnumber.x && randomValue < Intervalnumber.y)
            {
                randomValue = UnityEngine.Random.Range(0, 100);
            }
        }

        // The reset means a blue skin prize does not inherit the previous spin's coins.
        coinToWin = 0;

        if (randomValue < 25)
        {
            // For example, an offset of -12 gives 348, and Spin turns the wheel toward 1080 + 348
            // = 1428 degrees.
            StartCoroutine(Spin(GreenRewardDegrees + UnityEngine.Random.Range(-30, 30)));
            coinToWin = CoinValueGreen;
            disableMask = DisableMask1;
            IsSkinReward = false;
            Intervalnumber = new Vector2(0, 25);
        }
        else if (randomValue >= 25 && randomValue < 50)
        {
            StartCoroutine(Spin(YellowRewardDegrees1 + UnityEngine.Random.Range(-30, 30)));
            coinToWin = CoinValueYellow;
            disableMask = DisableMask2;
            IsSkinReward = false;
            Intervalnumber = new Vector2(25, 50);
        }
        else if (randomValue >= 50 && randomValue < 80)
        {
            StartCoroutine(Spin(YellowRewardDegrees2 + UnityEngine.Random.Range(-30, 30)));
            coinToWin = CoinValueYellow;
            disableMask = DisableMask3;
            IsSkinReward = false;
            Intervalnumber = new Vector2(50, 80);
        }
        else if (randomValue >= 80)
        {
            StartCoroutine(Spin(BleuRewardDegrees + UnityEngine.Random.Range(-30, 30)));
            disableMask = DisableMask4;
            Intervalnumber = new Vector2(80, 100);
            // The blue sector awards the skin unless every skin is already unlocked, in which case
            // it awards coins.
            if (AllSkinUnlock)
            {
                coinToWin = CoinValueBlue;
                IsSkinReward = false;
            }
            else
            {
                IsSkinReward = true;
            }
            
        }
    }

    public void NoThanks()
    {
        disableWheelOfFortune();
        SC_DailyReward.Instance.TryShowDailyReward();
    }

    private IEnumerator DisableWithDelay()
    {
        // Gives 1.5 s before the panel closes. TryShowDailyReward still runs, because it follows
        // in the same step as the deactivation.
        yield return new WaitForSeconds(1.5f);
        disableWheelOfFortune();
        SC_DailyReward.Instance.TryShowDailyReward();
    }


    public void disableWheelOfFortune()
    {
        this.gameObject.SetActive(false);
    }

    private void claimRewardSpinner()
    {
        // The skin path hides every button and pops NewSkinPanel; the flow continues in
        // UnlockSkin.
        if (IsSkinReward)
        {
            SpinButton.gameObject.SetActive(false);
            SpinAgainButton.gameObject.SetActive(false);
            nothanks.gameObject.SetActive(false);
            SkinIcon.sprite = skinbutton.cl_buyable_item.spr_icon;
            StartCoroutine(UIManager.Instance.ObjectPop(0.5f, NewSkinPanel.transform));
        }
        else
        {
            GameManager.Instance.CollectCoins(coinToWin);
            CoinAnimation.LaunchCoinAnimation();
            coinToWin = 0;
            // After the second reward the panel closes; after the first, spin-again is offered and
            // no-thanks fades in.
            if (secondSpin)
            {
                StartCoroutine(DisableWithDelay());
            }
            else
            {
                noThanksFade = StartCoroutine(UIManager.Instance.ObjectEnableAndFadeIn(1f, 1f, nothanks));
                SpinButton.gameObject.SetActive(false);
                SpinAgainButton.gameObject.SetActive(true);
            }

            // The flag is set after the branch, so the first claim still offers a retry.
            if (!secondSpin)
            {
                secondSpin = true;
            }
        }
    }

    public void UnlockSkin(bool isSet)
    {
        // true receives, equips and selects the skin; false only receives it.
        if (isSet)
        {
            SC_ShopScreen.Instance.ReceiveSkin(skinbutton, true);
            SC_ShopScreen.Instance.ChangeCurrentSkin(skinbutton.cl_buyable_item.buyable_type, skinbutton.cl_buyable_item.s_unique_name);
            SC_ShopScreen.Instance.SelectCurSkinButton(skinbutton);
        }
        else
        {
            SC_ShopScreen.Instance.ReceiveSkin(skinbutton, false);
        }

        // This follows the same close-or-retry rule as the coin path, then clears the skin prize.
        if (secondSpin)
        {
            StartCoroutine(DisableWithDelay());
        }
        else
        {
            SpinAgainButton.gameObject.SetActive(true);
            noThanksFade = StartCoroutine(UIManager.Instance.ObjectEnableAndFadeIn(1f, 1f, nothanks));
        }

        if (!secondSpin)
        {
            secondSpin = true;
        }

        NewSkinPanel.SetActive(false);
        skinbutton = null;

    }

    IEnumerator Spin(int degreesToRotate)
    {
        SC_SoundManager.PlaySoundEffect("wheel", 1f);

        // The animation is timed on timeSinceLevelLoad, and animCurve maps the 0–1 ratio to the
        // lerp factor.
        float startTime = Time.timeSinceLevelLoad;
        float duration = spinDuration;
        float startangle = angles.z;

        while (Time.timeSinceLevelLoad <= startTime + duration)
        {
            // Adding 1080 turns the wheel three full turns beyond the sector angle.
            angles.z = Mathf.Lerp(startangle, 1080 + degreesToRotate, animCurve.Evaluate((Time.timeSinceLevelLoad - startTime) / duration));
            Spinner.transform.localEulerAngles = angles;
            yield return null;
        }

        // The reward is claimed first, then the landed sector's mask is shown.
        claimRewardSpinner();
        disableMask.SetActive(true);

        // Normalizes to the same visible angle. For example, 1800 + 348 = 2148, and 2148 - 360*5 =
        // 348, which matches 1428 mod 360.
        angles.z = 1800 + degreesToRotate;
        angles.z -= 360 * ((int)angles.z / 360);

        Spinner.transform.localEulerAngles = angles;
        yield return null;
    }
}
