/*
 * When UIManager's flag is set, plays a video through SdkSystem and, only if it completes, applies
 * the coin multiplier and re-enables the watch-video button.
 */
using UnityEngine;

public class EndScreenMultiplyGain : MonoBehaviour 
{
    public void AdRequest()
    {
		if (UIManager.Instance.flag)
		{
			SdkSystem.Instance.ShowVideo((bool isComplete) => {
				if (isComplete)
				{
					MultiplyCoinEarn.instance.OnClickMultiply();
					UIManager.Instance.enableWatchVidioButton();
				}
				else
				{
				}
			});
		}
	}

    void Success () 
    {
        MultiplyCoinEarn.instance.OnClickMultiply();

        if (SC_SaveManager.saveContainer.b_gdpr_accepted == true)
        {
        }
    }
}
