/*
 * Drives a five-step weekly daily-reward screen backed by saved progression. Start hides the
 * screen and, on the first run, marks the last reward day as yesterday. TryShowDailyReward opens
 * the screen only when the saved day differs from today. ShowDailyReward(true) first calls
 * InitDailyRewards, which advances the step once per new day, picks the week and marks each of the
 * five reward slots done or pending. It then restarts RewardsApparitions, which pops the six
 * screen elements in turn and grants the current slot's reward when a new day was counted. Closing
 * the screen stops coroutines on the current reward slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SC_DailyReward : MonoBehaviour
{
    public static SC_DailyReward Instance;

    [Header("Element Screen")]
    public Transform ScreenDailyReward;
    public List< Transform > ElementDailyReward;
    public List<Sc_Reward> li_sc_rewards;

    [Header("sciprtable object")]
    [SerializeField]
    private SO_DailyRewardsList so_daily_rewards_list;

    private bool _b_GiveNewReward;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
       //Default off
       ShowDailyReward(false);


         // -1 marks a save that has never stored a reward day; storing yesterday instead makes the
         // first opening count as a new day.
         if (SC_SaveManager.saveContainer.dailyRewardProgression.i_DayOfLastDailyReward == -1)
         {
            // Days are counted from DateTime.MinValue, so any different day number counts as a
            // new day, in any month.
            SC_SaveManager.saveContainer.dailyRewardProgression.i_DayOfLastDailyReward = (System.DateTime.Today - System.DateTime.MinValue).Days - 1;
            SC_SaveManager.Save();
         }
    }



    /// <summary>
    /// Daily reward initialisation
    /// Instantiate rewards
    /// </summary>
    void InitDailyRewards()
    {
        //First Day push
        if (SC_SaveManager.saveContainer.dailyRewardProgression.i_DayOfLastDailyReward == -1)
        {
            // This branch saves and returns before any reward slot is initialised or flagged for
            // giving.
            SC_SaveManager.saveContainer.dailyRewardProgression.i_DayOfLastDailyReward = (System.DateTime.Today - System.DateTime.MinValue).Days - 1;
            SC_SaveManager.Save();
            return;
        }

        //A day has passed since the player got his reward.
        if (SC_SaveManager.saveContainer.dailyRewardProgression.i_DayOfLastDailyReward != (System.DateTime.Today - System.DateTime.MinValue).Days)
        {
            // Any differing day counts once, however many days passed, e.g. stored day N and today
            // N+3 still add only 1 to the step.
            SC_SaveManager.saveContainer.dailyRewardProgression.i_DayOfLastDailyReward = (System.DateTime.Today - System.DateTime.MinValue).Days;

            SC_SaveManager.saveContainer.dailyRewardProgression.i_current_reward_step++;
            _b_GiveNewReward = true;   
        }

        if (SC_SaveManager.saveContainer.dailyRewardProgression.i_current_reward_step / 5 >= 1)
            SC_SaveManager.saveContainer.dailyRewardProgression.i_current_reward_week++;

        //Get a week index from current step
        SC_SaveManager.saveContainer.dailyRewardProgression.i_current_reward_week = SC_SaveManager.saveContainer.dailyRewardProgression.i_current_reward_step / 5;

        // The week is step / 5, e.g. step 12 gives week 2. Past the last defined week it stays on
        // the final one, e.g. three weeks cap it at 2, while the step keeps growing.
        if (SC_SaveManager.saveContainer.dailyRewardProgression.i_current_reward_week >= so_daily_rewards_list.cl_weeks.Length)
            SC_SaveManager.saveContainer.dailyRewardProgression.i_current_reward_week = so_daily_rewards_list.cl_weeks.Length - 1;

        SC_SaveManager.Save();

        // Position inside the week, e.g. step 12 gives slot 2.
        int _i_current_step = SC_SaveManager.saveContainer.dailyRewardProgression.i_current_reward_step % 5;

        //Each element have to see is reward if is assign.
        for (int i = 0; i < 5; i++)
        {
            // Reads entry i of the current week, so every week needs at least five weekly_rewards.
            SO_DailyRewardsList.CL_Reward cl_new_reward = so_daily_rewards_list.cl_weeks[SC_SaveManager.saveContainer.dailyRewardProgression.i_current_reward_week].weekly_rewards[i].CloneReward();

            // With slot 2 and a new reward, slots 0 and 1 are done, 3 and 4 are pending, and slot
            // 2 keeps its cloned flag until it is given. Without a new reward slot 2 is done too.
            if (i < _i_current_step) cl_new_reward.b_is_done = true;
            else if (i == _i_current_step && !_b_GiveNewReward) cl_new_reward.b_is_done = true;
            else if (i > _i_current_step) cl_new_reward.b_is_done = false;

            li_sc_rewards[i].Init(cl_new_reward);
        }

    }

    IEnumerator RewardsApparitions()
    {
        // All elements start from zero scale so each pop grows from nothing.
        foreach (Transform item in ElementDailyReward)
        {
            item.localScale = Vector3.zero;
        }

        // Six elements pop 0.1 s apart, so ElementDailyReward needs at least six entries, while
        // li_sc_rewards holds five slots.
        StartCoroutine(UIManager.Instance.ObjectPop(0.25f, ElementDailyReward [0]));

        yield return new WaitForSeconds(0.1f);

        StartCoroutine(UIManager.Instance.ObjectPop(0.25f, ElementDailyReward[1]));

        yield return new WaitForSeconds(0.1f);

        StartCoroutine(UIManager.Instance.ObjectPop(0.25f, ElementDailyReward[2]));

        yield return new WaitForSeconds(0.1f);

        StartCoroutine(UIManager.Instance.ObjectPop(0.25f, ElementDailyReward[3]));

        yield return new WaitForSeconds(0.1f);

        StartCoroutine(UIManager.Instance.ObjectPop(0.25f, ElementDailyReward[4]));

        yield return new WaitForSeconds(0.1f);

        StartCoroutine(UIManager.Instance.ObjectPop(0.25f, ElementDailyReward[5]));

        // The flag is cleared before giving, so the same new-day reward is granted once.
        if(_b_GiveNewReward)
        {
            _b_GiveNewReward = false;

            int i_current_step = SC_SaveManager.saveContainer.dailyRewardProgression.i_current_reward_step % 5;

            li_sc_rewards[i_current_step].GiveReward();
        }

        yield break;
    }

    /// <summary>
    /// Tries to show daily reward regarding date
    /// </summary>
    public void TryShowDailyReward()
    {
        // Equal day numbers mean today's reward was already counted, so the screen stays closed.
        if (SC_SaveManager.saveContainer.dailyRewardProgression.i_DayOfLastDailyReward == (System.DateTime.Today - System.DateTime.MinValue).Days)
            return;

        ShowDailyReward(true);
    }

    public void ShowDailyReward(bool _b_open)
    {
        ScreenDailyReward.gameObject.SetActive(_b_open);

        if(_b_open)
        {
            InitDailyRewards();

            // Stopping by name only affects coroutines started by name, which is why the start
            // call also uses the string.
            StopCoroutine("RewardsApparitions");
            StartCoroutine("RewardsApparitions");
        }
        else
        {
            // Closing stops the animations running on the slot that matches the current step.
            int i_current_step = SC_SaveManager.saveContainer.dailyRewardProgression.i_current_reward_step % 5;

            if (li_sc_rewards != null && i_current_step >= 0)
                li_sc_rewards[i_current_step].StopAllCoroutines();
        }
    }
}
