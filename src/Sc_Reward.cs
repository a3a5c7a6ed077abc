/*
 * Displays one daily reward entry and pays it out. Init must run first to bind the reward data and
 * show either the in-progress or the done view. GiveReward then marks the reward done, credits its
 * coins and starts an endless scale bob on the done view.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Sc_Reward : MonoBehaviour
{
    [SerializeField] AnimationCurve ac_bob;

    [Header("Element Reward")]
    [SerializeField] Transform RewardInProgress;
    [SerializeField] Transform RewardDone;
    [SerializeField] Text TextRewardInProgress;
    [SerializeField] Text TextRewardDone;

    SO_DailyRewardsList.CL_Reward cl_reward;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Init(SO_DailyRewardsList.CL_Reward _cl_reward)
    {
        cl_reward = _cl_reward;

        // Both texts show the same text, e.g. +50 for a value of 50.
        TextRewardInProgress.text = "+" + cl_reward.i_reward_value.ToString();

        TextRewardDone.text = TextRewardInProgress.text;

        RewardDone.gameObject.SetActive(cl_reward.b_is_done);
        RewardInProgress.gameObject.SetActive(!cl_reward.b_is_done);
    }

    public void GiveReward()
    {
        // Restarting by name means repeated calls within the 0.3 s wait pay out only once, through
        // the last call.
        StopCoroutine("GiveRewardCoroutine");

        StartCoroutine("GiveRewardCoroutine");
    }

    IEnumerator GiveRewardCoroutine()
    {
        yield return new WaitForSeconds(0.3f);

        // The done flag is written onto the bound reward data before the views are swapped to
        // match it.
        cl_reward.b_is_done = true;

        RewardDone.gameObject.SetActive(cl_reward.b_is_done);
        RewardInProgress.gameObject.SetActive(!cl_reward.b_is_done);

        CoinAnimation.LaunchCoinAnimation();

        GameManager.Instance.CollectCoins(cl_reward.i_reward_value);

        StartCoroutine("BobCoroutine");

        yield return null;
    }

    IEnumerator BobCoroutine()
    {
        float _f_timer = 0;

        // Never exits on its own; it keeps scaling the done view every frame.
        while (true)
        {
            // The timer advances 2 per second and wraps into [0, 1), so the curve cycles every 0.5
            // s; at 0.8 with a 0.3 s frame it goes to 1.4, then 0.4.
            _f_timer += Time.deltaTime * 2;
            if (_f_timer >= 1) _f_timer--;

            float _f_factor = ac_bob.Evaluate(_f_timer);

            RewardDone.transform.localScale = new Vector3(_f_factor, _f_factor, _f_factor);

            yield return null;
        }
    }
}
