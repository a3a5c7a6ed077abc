/*
 * Asset listing daily rewards by week: each week holds an array of rewards, and each reward has a
 * type, a skin name and a value, plus a b_is_done flag hidden from the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DailyReward", menuName = "Daily/DailyRewardList")]
public class SO_DailyRewardsList : ScriptableObject
{

    public enum e_reward_type { coin, normal_clothes, special_clothes, head_accesories, rope_skin, dances };

    [System.Serializable]
    public class CL_Reward
    {
        public e_reward_type reward_type;
        public string s_skin_reward_name;
        public int i_reward_value;
        [HideInInspector]
        public bool b_is_done = false;

        public CL_Reward CloneReward()
        {
            return new CL_Reward()
            {
                s_skin_reward_name = s_skin_reward_name,
                i_reward_value = i_reward_value
            };
        }

    }

    [System.Serializable]
    public class Cl_WeekOfRewards
    {
        public CL_Reward[] weekly_rewards;
    }

    /// <summary>
    /// Indexed first by week, then by position in that week's weekly_rewards.
    /// </summary>
    public Cl_WeekOfRewards[] cl_weeks;

    void Start()
    {

    }

    void Update()
    {

    }

}
