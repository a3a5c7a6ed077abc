/*
 * Drives one daily mission row in the UI. Init fills the texts and progress bars from a
 * MissionDescription and, for an unfinished mission, subscribes the handler matching its mission
 * type to player, coin or shop events. Each event raises i_MissionProgression and copies it into
 * save slot i_MissionID in memory, without writing the save to storage.
 * StartMissionUpdateAnimation later commits that value and animates the bar. When the objective is
 * reached, the row unsubscribes, is marked completed in the description and the save, and pays its
 * coin reward through GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;

public class SC_Mission : MonoBehaviour
{

    /// <summary>
    /// Index of this mission's entry in the save's missionsArray; every progress handler writes
    /// there.
    /// </summary>
    public int i_MissionID;

    [Header("Element Mission In Progress")]
    public Transform MissionInProgress;
    public Text TextNameMissionProgress;
    public Image JaugeProgress;
    /// <summary>
    /// Overlay bar animated toward the new fill, while JaugeProgress keeps the fill shown before
    /// the animation.
    /// </summary>
    public Image JaugeNewProgress;
    public Text TextJaugeProgress;
    public Text TextRewardMission;

    [Header("Element Mission Done")]
    public Transform MissionDone;
    public Text TextNameMissionDone;

    [Header("Element Mission")]
    public MissionDescription currentMission;
    public AnimationCurve ProgressBarAnimation;

    /// <summary>
    /// Progress counted since Init, kept apart from currentMission.i_CurrentProgression until
    /// StartMissionUpdateAnimation copies it over.
    /// </summary>
    private int i_MissionProgression = 0;

    private System.Action<bool> missionProgression;
    private System.Action<bool> missionProgressionDistance;

    private void Awake()
    {
        // OnDie passes a bool, so wrappers are needed. Storing them in fields keeps the same
        // delegate instances for removal, because a new lambda would not match the subscribed one.
        missionProgression = (bool a) => OnMissionProgression();
        missionProgressionDistance = (bool a) => OnMissionProgressionDistance();
    }
    void Start()
    {

    }

    void Update()
    {

    }

    public void Init(MissionDescription _mission)
    {
        currentMission = _mission;
        // When missionIdName is 30 and the objective is exactly 1, text 49 is used instead; both
        // labels receive the objective value as the format argument.
        if (currentMission.objectiveValues[currentMission.i_CurrentDifficulty] == 1 && currentMission.missionIdName == 30)
        {
            TextNameMissionProgress.text = string.Format(SC_LanguageManager.GetText(49), currentMission.objectiveValues[currentMission.i_CurrentDifficulty]);
            TextNameMissionDone.text = string.Format(SC_LanguageManager.GetText(49), currentMission.objectiveValues[currentMission.i_CurrentDifficulty]);
        }
        else
        {
            TextNameMissionProgress.text = string.Format(SC_LanguageManager.GetText(currentMission.missionIdName), currentMission.objectiveValues[currentMission.i_CurrentDifficulty]);
            TextNameMissionDone.text = string.Format(SC_LanguageManager.GetText(currentMission.missionIdName), currentMission.objectiveValues[currentMission.i_CurrentDifficulty]);

        }

        // Shows progress over objective, for example 3/10, with the bar filled to 0.3.
        TextJaugeProgress.text = (currentMission.i_CurrentProgression).ToString() + "/" + (currentMission.objectiveValues[currentMission.i_CurrentDifficulty]).ToString();

        TextRewardMission.text = currentMission.i_RewardValues[currentMission.i_CurrentDifficulty].ToString();

        JaugeProgress.fillAmount = (float)currentMission.i_CurrentProgression / (float)currentMission.objectiveValues[currentMission.i_CurrentDifficulty];

        JaugeNewProgress.fillAmount = JaugeProgress.fillAmount;

        i_MissionProgression = currentMission.i_CurrentProgression;

        MissionDone.gameObject.SetActive(currentMission.b_isCompleted);
        MissionInProgress.gameObject.SetActive(!currentMission.b_isCompleted);

        // Unsubscribing first keeps a repeated Init from adding a handler twice, since removing a
        // handler that is not attached does nothing.
        if (!currentMission.b_isCompleted)
        {
            UnSubscribeToEvents();
            SubscribeToEvents();
        }
    }

    private void SubscribeToEvents()
    {
        // Each mission type listens to the events that move it forward; these cases must mirror
        // UnSubscribeToEvents exactly, or a handler stays attached.
        switch (currentMission.missiontype)
        {
            case MissionDescription.e_missionType.reachEnd:
                MainCharacter.Instance.OnPlayerGroundVictory += OnMissionProgression;
                MainCharacter.Instance.OnPlayerGroundDefeat += OnMissionProgression;
                break;
            case MissionDescription.e_missionType.CollectCoins:
            case MissionDescription.e_missionType.CollectCoinsInRace:
                // Coin.OnPicked is static, so this subscription outlives the row unless it is
                // removed in OnDestroy or on completion.
                Coin.OnPicked += OnMissionProgression;
                break;
            case MissionDescription.e_missionType.Bounce:
                MainCharacter.Instance.OnBounce += OnMissionProgression;
                break;
            case MissionDescription.e_missionType.CatchGrip:
                MainCharacter.Instance.OnGripTaken += OnMissionProgression;
                break;
            case MissionDescription.e_missionType.Distance:
                MainCharacter.Instance.OnPlayerGroundVictory += OnMissionProgressionDistance;
                MainCharacter.Instance.OnPlayerGroundDefeat += OnMissionProgressionDistance;
                // Distance also counts when the player dies, through the stored wrapper.
                MainCharacter.Instance.OnDie += missionProgressionDistance;
                break;
            case MissionDescription.e_missionType.UseCanon:
                MainCharacter.Instance.OnSpeedBoostTaken += OnMissionProgression;
                break;
            case MissionDescription.e_missionType.overtakeCharacters:
                MainCharacter.Instance.OnPlayerGroundVictory += OnMissionOvertakeCharacters;
                MainCharacter.Instance.OnPlayerGroundDefeat += OnMissionOvertakeCharacters;
                break;
            case MissionDescription.e_missionType.DistanceAfterEnd:
                MainCharacter.Instance.OnPlayerGroundVictory += OnMissionDistanceAfterEnd;
                MainCharacter.Instance.OnPlayerGroundDefeat += OnMissionDistanceAfterEnd;
                break;
            case MissionDescription.e_missionType.StartRace:
                // StartRace counts one per race, whether it ends by victory, defeat or death.
                MainCharacter.Instance.OnPlayerGroundVictory += OnMissionProgression;
                MainCharacter.Instance.OnPlayerGroundDefeat += OnMissionProgression;
                MainCharacter.Instance.OnDie += missionProgression;
                break;
            case MissionDescription.e_missionType.BuySkin:
                SC_ShopScreen.Instance.OnBuySkin += OnMissionProgression;
                break;
            default:
                Debug.Log("currentlyNotSupported");
                break;
        }
    }

    // A row destroyed before its mission completes stops counting.
    private void OnDestroy()
    {
        if (currentMission != null && !currentMission.b_isCompleted)
            UnSubscribeToEvents();
    }

    private void UnSubscribeToEvents()
    {
        switch (currentMission.missiontype)
        {
            case MissionDescription.e_missionType.reachEnd:
                MainCharacter.Instance.OnPlayerGroundVictory -= OnMissionProgression;
                MainCharacter.Instance.OnPlayerGroundDefeat -= OnMissionProgression;
                break;
            case MissionDescription.e_missionType.CollectCoins:
            case MissionDescription.e_missionType.CollectCoinsInRace:
                Coin.OnPicked -= OnMissionProgression;
                break;
            case MissionDescription.e_missionType.Bounce:
                MainCharacter.Instance.OnBounce -= OnMissionProgression;
                break;
            case MissionDescription.e_missionType.CatchGrip:
                MainCharacter.Instance.OnGripTaken -= OnMissionProgression;
                break;
            case MissionDescription.e_missionType.Distance:
                MainCharacter.Instance.OnPlayerGroundVictory -= OnMissionProgressionDistance;
                MainCharacter.Instance.OnPlayerGroundDefeat -= OnMissionProgressionDistance;
                MainCharacter.Instance.OnDie -= missionProgressionDistance;
                break;
            case MissionDescription.e_missionType.UseCanon:
                MainCharacter.Instance.OnSpeedBoostTaken -= OnMissionProgression;
                break;
            case MissionDescription.e_missionType.overtakeCharacters:
                MainCharacter.Instance.OnPlayerGroundVictory -= OnMissionOvertakeCharacters;
                MainCharacter.Instance.OnPlayerGroundDefeat -= OnMissionOvertakeCharacters;
                break;
            case MissionDescription.e_missionType.DistanceAfterEnd:
                MainCharacter.Instance.OnPlayerGroundVictory -= OnMissionDistanceAfterEnd;
                MainCharacter.Instance.OnPlayerGroundDefeat -= OnMissionDistanceAfterEnd;
                break;
            case MissionDescription.e_missionType.StartRace:
                MainCharacter.Instance.OnPlayerGroundVictory -= OnMissionProgression;
                MainCharacter.Instance.OnPlayerGroundDefeat -= OnMissionProgression;
                MainCharacter.Instance.OnDie -= missionProgression;
                break;
            case MissionDescription.e_missionType.BuySkin:
                SC_ShopScreen.Instance.OnBuySkin -= OnMissionProgression;
                break;
            default:
                Debug.Log("currentlyNotSupported");
                break;
        }
    }

    public void OnMissionProgression()
    {
        i_MissionProgression = i_MissionProgression + 1;
        SC_SaveManager.saveContainer.missionsProgression.missionsArray[i_MissionID].i_lastSavedProgression = i_MissionProgression;
    }

    /// <summary>
    /// Overload for events carrying an object argument, such as Coin.OnPicked; the argument is
    /// ignored.
    /// </summary>
    public void OnMissionProgression(Object _obj)
    {
        i_MissionProgression = i_MissionProgression + 1;
        SC_SaveManager.saveContainer.missionsProgression.missionsArray[i_MissionID].i_lastSavedProgression = i_MissionProgression;
    }

    public void OnMissionProgressionDistance()
    {
        // Adds the z distance from the start position, rounded: starting at z 0 and ending at
        // 123.6 adds 124.
        i_MissionProgression = i_MissionProgression + Mathf.RoundToInt(MainCharacter.Instance.transform.position.z - MainCharacter.Instance.startPosition.z);
        SC_SaveManager.saveContainer.missionsProgression.missionsArray[i_MissionID].i_lastSavedProgression = i_MissionProgression;
    }

    public void OnMissionOvertakeCharacters()
    {
        // Adds the number of racers behind the player: with 5 AI racers and the player ranked 2, 5
        // + 1 - 2 = 4.
        i_MissionProgression = i_MissionProgression + (AI.members.Count + 1 - Rankings.Instance.playerRanking);
        SC_SaveManager.saveContainer.missionsProgression.missionsArray[i_MissionID].i_lastSavedProgression = i_MissionProgression;
    }

    public void OnMissionDistanceAfterEnd()
    {
        // Adds how far past the end marker the player landed along z, rounded to a whole number.
        i_MissionProgression = i_MissionProgression + Mathf.RoundToInt(MainCharacter.Instance.transform.position.z - EndLevel.Instance.transform.position.z);
        SC_SaveManager.saveContainer.missionsProgression.missionsArray[i_MissionID].i_lastSavedProgression = i_MissionProgression;
    }


    public void StartMissionUpdateAnimation()
    {
        // The old fill becomes the baseline, so the animation starts from whatever the overlay
        // last showed.
        JaugeProgress.fillAmount = JaugeNewProgress.fillAmount;
        currentMission.i_CurrentProgression = i_MissionProgression;
        TextJaugeProgress.text = (currentMission.i_CurrentProgression).ToString() + "/" + (currentMission.objectiveValues[currentMission.i_CurrentDifficulty]).ToString();

        StartCoroutine(progressJauge(currentMission.i_CurrentProgression, .5f));
    }

    IEnumerator progressJauge(int _i_newProgression, float duration)
    {
        float StartTime = Time.time;
        // Clamped so the bar never overfills: 12 of 10 gives 1, which also triggers completion
        // below.
        float _f_progression = (float)currentMission.i_CurrentProgression / (float)currentMission.objectiveValues[currentMission.i_CurrentDifficulty];
        _f_progression = Mathf.Clamp(_f_progression, 0, 1);
        while (Time.time <= StartTime + duration)
        {
            // The curve shapes the 0.5 s fill from the baseline to the target; the assignment
            // after the loop pins the exact final value.
            JaugeNewProgress.fillAmount = Mathf.Lerp(JaugeProgress.fillAmount, _f_progression, ProgressBarAnimation.Evaluate((Time.time - StartTime) / duration));
            yield return null;
        }

        JaugeNewProgress.fillAmount = _f_progression;

        // Completion runs once, because b_isCompleted blocks a second payout if the animation is
        // started again.
        if ((_f_progression >= 1.0f) && !currentMission.b_isCompleted)
        {
            // Handlers are removed before payout, so no further progress is counted for a finished
            // mission.
            UnSubscribeToEvents();
            MissionDone.gameObject.SetActive(true);
            MissionInProgress.gameObject.SetActive(false);
            currentMission.b_isCompleted = true;
            SC_SaveManager.saveContainer.missionsProgression.missionsArray[i_MissionID].b_missionCompleted = true;
            yield return new WaitForSeconds(0.25f);
            if (SC_SaveManager.saveContainer.b_vibrationsOn)
            {
                MMVibrationManager.Haptic(HapticTypes.Success);
            }
            CoinAnimation.LaunchCoinAnimation();
            // The reward for the current difficulty goes through GameManager.CollectCoins, which
            // saves the new balance itself; the Save below then also stores the completion flag.
            GameManager.Instance.CollectCoins(currentMission.i_RewardValues[currentMission.i_CurrentDifficulty]);

            SC_SaveManager.Save();
        }
    }
}
