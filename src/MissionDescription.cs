/*
 * Serializable mission definition with a type, three objective values, reward values, and hidden
 * fields for runtime progress.
 */
using UnityEngine;

[System.Serializable]
public class MissionDescription
{
    public enum e_missionType
    {
        reachEnd,
        CollectCoins,
        Bounce,
        CatchGrip,
        Distance,
        UseCanon,
        overtakeCharacters,
        DistanceAfterEnd,
        CollectCoinsInRace,
        BuySkin,
        StartRace
    }

    public int missionIdName;
    public int[] objectiveValues = new int[3];
    public int[] i_RewardValues;
    [HideInInspector] public int i_CurrentDifficulty;
    [HideInInspector] public int i_CurrentProgression;
    [HideInInspector] public bool b_isCompleted;
    public e_missionType missiontype;

    public MissionDescription CloneMission() {

        // The clone shares the objectiveValues and i_RewardValues arrays with the source.
        // Difficulty, progression and completion go back to their defaults.
        return new MissionDescription
        {
            missionIdName = missionIdName,
            objectiveValues = objectiveValues,
            i_RewardValues = i_RewardValues,
            missiontype = missiontype
        };
    }
}
