/*
 * Shows a rewarded video when UIManager's flag is set. When the video completes, it applies the
 * double-coin reward and calls the watch-video button method. An incomplete video changes nothing.
 */
using UnityEngine;

public class StartScreenDoubleCoinGain : MonoBehaviour
{
    #region Logic Methods
    public void AdRequest()
    {
        if (UIManager.Instance.flag == true)
        {
            SdkSystem.Instance.ShowVideo((isComplete) =>
            {
                if (isComplete)
                {
                    UIManager.Instance.OnclickDoubleCoin(true, 0);
                    UIManager.Instance.enableWatchVidioButton();
                }
                else
                {
                    return;
                }
            });
        }
    }

    private void Success()
    {
        // Gives the same reward as a completed video without showing one.
        UIManager.Instance.OnclickDoubleCoin(true, 0);

        if (SC_SaveManager.saveContainer.b_gdpr_accepted == true)
        {
        }

    }

    #endregion
}
