// Scene 3: the daily reward screen (five coin rewards a week) and the daily missions screen.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using T = MissionDescription.e_missionType;

public static class DailyScene
{
    public static void Build()
    {
        var reward = Kit.Add<SC_DailyReward>("DailyRewardCanvas");
        reward.gameObject.AddComponent<Canvas>();
        reward.ScreenDailyReward = Kit.Ui<RectTransform>("DailyRewardScreen", reward.transform);
        Kit.Loc("DailyRewardTitle", reward.ScreenDailyReward, 8);
        // Five reward slots named Day1 to Day5, since Range(1, 5) yields 1 to 5; each slot takes
        // one entry of a week below.
        reward.li_sc_rewards = Enumerable.Range(1, 5).Select(d => Reward("Day" + d, reward.ScreenDailyReward)).ToList();
        var collect = Kit.Button("DailyRewardButton", reward.ScreenDailyReward, () => reward.ShowDailyReward(false));
        Kit.Loc("DailyRewardButtonText", collect.transform, 11);
        // The order is the five reward slots first, then the collect button last.
        reward.ElementDailyReward = reward.li_sc_rewards.Select(r => r.transform).Append(collect.transform).ToList();
        var rewards = Kit.Asset<SO_DailyRewardsList>("DailyRewards");
        // Two weeks of five coin values, one value per Day slot. The second week doubles the
        // first, so Day 5 goes from 250 to 500.
        rewards.cl_weeks = new[] { new[] { 50, 75, 100, 150, 250 }, new[] { 100, 150, 200, 300, 500 } }.Select(w => new SO_DailyRewardsList.Cl_WeekOfRewards
            { weekly_rewards = w.Select(v => new SO_DailyRewardsList.CL_Reward { i_reward_value = v }).ToArray() }).ToArray();
        Kit.Set(reward, "so_daily_rewards_list", rewards);
        reward.ScreenDailyReward.gameObject.SetActive(false);

        var daily = Kit.Add<SC_DailyMission>("DailyMissionCanvas");
        daily.gameObject.AddComponent<Canvas>();
        var screen = daily.ScreenDailyMission = Kit.Ui<RectTransform>("DailyMissionScreen", daily.transform);
        var title = Kit.Loc("DailyMissionTitle", screen, 9);
        daily.SubtitleDailyMission = Kit.Label("DailyMissionCountdown", screen);
        // Three mission slots, 0 to 2. Each slot's index is also its i_MissionID.
        daily.li_Sc_Missions = Enumerable.Range(0, 3).Select(i => Mission(i, screen)).ToList();
        // The title comes first, then the three missions in slot order.
        daily.ElementDailyMission = daily.li_Sc_Missions.Select(m => m.transform).Prepend(title.transform).ToList();
        daily.BouttonOkDailyMission = Kit.Button("DailyMissionOkButton", screen, daily.OnClickStartDailyMission).transform;
        Kit.Loc("DailyMissionOkText", daily.BouttonOkDailyMission, 11);
        daily.BouttonNextDailyMission = Kit.Button("DailyMissionNextButton", screen, daily.OnClickNextDailyMission).transform;
        Kit.Loc("DailyMissionNextText", daily.BouttonNextDailyMission, 12);
        daily.animationPop = AnimationCurve.EaseInOut(0, 0, 1, 1);
        // Objectives and coins per difficulty (slot 1 easy, slot 2 medium, slot 3 hard); text ids 20-30 follow the type order.
        var missions = new (T type, int[] goals)[] {
            (T.reachEnd, new[] { 1, 2, 3 }), (T.CollectCoins, new[] { 20, 50, 100 }), (T.Bounce, new[] { 3, 6, 10 }),
            (T.CatchGrip, new[] { 10, 25, 50 }), (T.Distance, new[] { 300, 600, 1200 }), (T.UseCanon, new[] { 1, 3, 5 }),
            (T.overtakeCharacters, new[] { 3, 6, 10 }), (T.DistanceAfterEnd, new[] { 10, 30, 60 }), (T.CollectCoinsInRace, new[] { 10, 20, 30 }),
            (T.BuySkin, new[] { 1, 1, 2 }), (T.StartRace, new[] { 1, 3, 5 }) };
        daily.list_missions = Kit.Asset<SC_DailyMissionsList>("DailyMissionsList");
        // Every type pays 50, 100 and 200 coins for slots 1 to 3, so each goals array needs three
        // entries to line up with them. The text id comes from the enum's numeric value, so
        // reordering the enum shifts the ids.
        daily.list_missions.missionDescriptions = missions.Select(m => new MissionDescription
            { missiontype = m.type, missionIdName = 20 + (int)m.type, objectiveValues = m.goals, i_RewardValues = new[] { 50, 100, 200 } }).ToArray();
        screen.gameObject.SetActive(false);
    }

    /// <summary>
    /// A reward slot has an in-progress child and a done child, and each holds its own coin label.
    /// </summary>
    static Sc_Reward Reward(string name, Transform parent)
    {
        var r = Kit.Ui<Sc_Reward>(name, parent);
        var progress = Kit.Ui<RectTransform>(name + "InProgress", r.transform);
        var done = Kit.Ui<RectTransform>(name + "Done", r.transform);
        Kit.Set(r, "RewardInProgress", progress);
        Kit.Set(r, "RewardDone", done);
        Kit.Set(r, "TextRewardInProgress", Kit.Label(name + "Coins", progress));
        Kit.Set(r, "TextRewardDone", Kit.Label(name + "CoinsDone", done));
        // Kit.Set hands back its target, so this returns r. The ac_bob curve runs from 1 to 1.2.
        return Kit.Set(r, "ac_bob", AnimationCurve.EaseInOut(0, 1, 1, 1.2f));
    }

    /// <summary>
    /// The in-progress part holds the name, two gauges, the progress text and the reward. The done
    /// part holds only the name.
    /// </summary>
    static SC_Mission Mission(int slot, Transform parent)
    {
        var m = Kit.Ui<SC_Mission>("Mission" + slot, parent);
        m.i_MissionID = slot;
        m.MissionInProgress = Kit.Ui<RectTransform>("Mission" + slot + "InProgress", m.transform);
        m.TextNameMissionProgress = Kit.Label("Mission" + slot + "Name", m.MissionInProgress);
        m.JaugeProgress = Kit.Ui<Image>("Mission" + slot + "Jauge", m.MissionInProgress);
        m.JaugeNewProgress = Kit.Ui<Image>("Mission" + slot + "JaugeNew", m.MissionInProgress);
        m.TextJaugeProgress = Kit.Label("Mission" + slot + "Progress", m.MissionInProgress);
        m.TextRewardMission = Kit.Label("Mission" + slot + "Reward", m.MissionInProgress);
        m.MissionDone = Kit.Ui<RectTransform>("Mission" + slot + "Done", m.transform);
        m.TextNameMissionDone = Kit.Label("Mission" + slot + "NameDone", m.MissionDone);
        m.ProgressBarAnimation = AnimationCurve.EaseInOut(0, 0, 1, 1);
        return m;
    }
}
