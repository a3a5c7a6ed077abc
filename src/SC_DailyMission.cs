/*
 * Manages three daily missions and the screen that lists them. InitDailyMissions runs at Start,
 * and again on opening when the day has changed. On a new day it draws three distinct random
 * mission indices and saves them; otherwise it restores the saved indices along with their
 * progress and completion. DisplayDailyMission toggles the screen, swaps the Ok/Next buttons, and
 * shows or hides the start or end screens according to the stored cur_state_called. On opening it
 * plays a staggered pop animation. Update refreshes the countdown to local midnight every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SC_DailyMission : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several instances exist, the last one to wake wins.
    /// </summary>
    public static SC_DailyMission instance;

    /// <summary>
    /// Records the context the screen was opened from. Passing none keeps the previous context.
    /// </summary>
    public enum e_statecalled
    {
        none,
        start,
        onDie,
        onLoss,
        onWin
    };

    [Header("Element Screen")]
    public Transform ScreenDailyMission;
    public Transform BouttonOkDailyMission;
    public Transform BouttonNextDailyMission;
    public Text SubtitleDailyMission;
    public List<Transform> ElementDailyMission;
    public List<SC_Mission> li_Sc_Missions;
    [Header("Timer Daily Mission")]
    string hour;
    string minute;
    string second;

    [Header("Animation")]
    public AnimationCurve animationPop;
    
    public SC_DailyMissionsList list_missions;

    /// <summary>
    /// This persists between calls. For example, a Next click passes none and therefore reuses the
    /// context recorded when the screen opened.
    /// </summary>
    public e_statecalled cur_state_called = e_statecalled.none;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        InitDailyMissions();
    }

    void Update()
    {
        UpdateTime();
    }

    public void DisplayDailyMission(bool _b_Open, e_statecalled state_called)
    {
        //Actions a appliquer
        #region ActionsDifferentesPourOpenDaily
        if (_b_Open)
        {
            //On appelle un reflesh du daily mission, au cas où le jour a changé
            if(SC_SaveManager.saveContainer.missionsProgression.i_DayOfLastMissionStart != (System.DateTime.Today - System.DateTime.MinValue).Days)
            {
                // If the saved day differs from today, the three missions are rebuilt before the
                // screen shows.
                InitDailyMissions();
            }

            // The coins HUD is switched on when the screen opens; closing the screen leaves it as
            // it is.
            UIManager.Instance.ToggleCoinsHUD(true);
        }
        #endregion

        //Tout le switch permet de preload
        switch(state_called)
        {
            case e_statecalled.none:
                break;
            default:
                cur_state_called = state_called;
                break;
        }


        //Activation et desactivation des objets
        #region ActivationDesactivationObjets
        ScreenDailyMission.gameObject.SetActive(_b_Open);
        //Permet de remplace l'aparition de base du btm + et activation badge
        UIManager.Instance.enableWatchVidioButton();
        // Only the start context shows Ok. Every other context, including the initial none, shows
        // Next.
        if (cur_state_called == e_statecalled.start)
        {
            BouttonNextDailyMission.gameObject.SetActive(false);
            BouttonOkDailyMission.gameObject.SetActive(true);
        }
        else
        {
            BouttonNextDailyMission.gameObject.SetActive(true);
            BouttonOkDailyMission.gameObject.SetActive(false);
        }
        #endregion


        //Alterer les screens UI liés au Daily Mission au cas le on s'est reveillé sur une Partie Finit
        //Play
        #region ActionsLieesDailyMissionSurStartScreen
        if (cur_state_called == e_statecalled.start)
        {
            // From the start context, the start screen is hidden while this screen is open and
            // shown again when it closes.
            UIManager.Instance.ShowStartScreen(!_b_Open);
        }
        //EndScreen Finish
        else if (cur_state_called == e_statecalled.onWin)
        {
            if (!_b_Open)
            {
                // The coroutine is started by name, so it can be stopped by name. Stopping it
                // first keeps two copies from running at once.
                SC_CinematicCamera.instance.StopCoroutine("StartFinish2CinematicCoroutine");
                SC_CinematicCamera.instance.StartCoroutine("StartFinish2CinematicCoroutine");

                UIManager.Instance.DisplayEnd(cur_state_called);
            }
            else
            {
                UIManager.Instance.ShowEndScreen(false);
            }
        }
        //EndScreen Loss ou Die
        else if (cur_state_called == e_statecalled.onLoss || cur_state_called == e_statecalled.onDie)
        {
            if (!_b_Open)
            {
                // Only a loss replays the finish cinematic; a death goes straight to the end
                // display.
                if (cur_state_called == e_statecalled.onLoss)
                {
                    SC_CinematicCamera.instance.StopCoroutine("StartFinish2CinematicCoroutine");
                    SC_CinematicCamera.instance.StartCoroutine("StartFinish2CinematicCoroutine");
                }

                UIManager.Instance.DisplayEnd(cur_state_called);
            }
            else
            {
                UIManager.Instance.ShowEndScreen(false);
            }
        }
        #endregion
        #region ActionsPourOpenDaily
        //Si Oppen on active l'animation de la page qui rentre
        if (_b_Open)
        {
            // Stopping before starting restarts the pop animation if the screen is reopened while
            // it is still playing.
            StopCoroutine("MissionsApparitions");
            StartCoroutine("MissionsApparitions");
        }
        #endregion
    }

    public void OpenDailyMissionsButton()
    {
        // Opens in the start context, which later shows the Ok button.
        DisplayDailyMission(true, e_statecalled.start);
    }

    public void OnClickNextDailyMission()
    {
        // Closes while keeping the stored context, so the matching end or start screen is
        // restored.
        DisplayDailyMission(false, e_statecalled.none);
    }

    public void OnClickStartDailyMission()
    {
        // Closes in the start context, which shows the start screen again.
        DisplayDailyMission(false, e_statecalled.start);
    }

    private void InitDailyMissions()
    {
        // Days are counted from DateTime.MinValue, so a new set is drawn whenever the saved day
        // differs from today, in any month.
        if (SC_SaveManager.saveContainer.missionsProgression.i_DayOfLastMissionStart != (System.DateTime.Today - System.DateTime.MinValue).Days)
        {
            // Index 0 keeps the difficulty of the cloned description, while indexes 1 and 2 get
            // difficulty 1 and 2. li_Sc_Missions and missionsArray must each hold at least three
            // entries.
            List<int> randomMissionsIDs = getRandomMissionsIDs();
            MissionDescription md1 = list_missions.missionDescriptions[randomMissionsIDs[0]].CloneMission();
            MissionDescription md2 = list_missions.missionDescriptions[randomMissionsIDs[1]].CloneMission();
            md2.i_CurrentDifficulty = 1;
            MissionDescription md3 = list_missions.missionDescriptions[randomMissionsIDs[2]].CloneMission();
            md3.i_CurrentDifficulty = 2;
            li_Sc_Missions[0].Init(md1);
            li_Sc_Missions[1].Init(md2);
            li_Sc_Missions[2].Init(md3);

            // The save's mission data is cleared, then the current day and the three new ids are
            // written and saved, so a restart later the same day takes the restore branch below.
            SC_SaveManager.saveContainer.missionsProgression.ClearMissions();
            SC_SaveManager.saveContainer.missionsProgression.i_DayOfLastMissionStart = (System.DateTime.Today - System.DateTime.MinValue).Days;
            SC_SaveManager.saveContainer.missionsProgression.missionsArray[0].i_missionID = randomMissionsIDs[0];
            SC_SaveManager.saveContainer.missionsProgression.missionsArray[1].i_missionID = randomMissionsIDs[1];
            SC_SaveManager.saveContainer.missionsProgression.missionsArray[2].i_missionID = randomMissionsIDs[2];
            SC_SaveManager.Save();
        }
        else
        {
            // The saved ids are used directly as indexes into list_missions. Saved progression and
            // completion are applied to each clone before Init.
            MissionDescription md1 = list_missions.missionDescriptions[SC_SaveManager.saveContainer.missionsProgression.missionsArray[0].i_missionID].CloneMission();
            md1.i_CurrentProgression = SC_SaveManager.saveContainer.missionsProgression.missionsArray[0].i_lastSavedProgression;
            md1.b_isCompleted = SC_SaveManager.saveContainer.missionsProgression.missionsArray[0].b_missionCompleted;
            MissionDescription md2 = list_missions.missionDescriptions[SC_SaveManager.saveContainer.missionsProgression.missionsArray[1].i_missionID].CloneMission();
            md2.i_CurrentProgression = SC_SaveManager.saveContainer.missionsProgression.missionsArray[1].i_lastSavedProgression;
            md2.b_isCompleted = SC_SaveManager.saveContainer.missionsProgression.missionsArray[1].b_missionCompleted;
            md2.i_CurrentDifficulty = 1;
            MissionDescription md3 = list_missions.missionDescriptions[SC_SaveManager.saveContainer.missionsProgression.missionsArray[2].i_missionID].CloneMission();
            md3.i_CurrentProgression = SC_SaveManager.saveContainer.missionsProgression.missionsArray[2].i_lastSavedProgression;
            md3.b_isCompleted = SC_SaveManager.saveContainer.missionsProgression.missionsArray[2].b_missionCompleted;
            md3.i_CurrentDifficulty = 2;
            li_Sc_Missions[0].Init(md1);
            li_Sc_Missions[1].Init(md2);
            li_Sc_Missions[2].Init(md3);
        }
    }

    /// <summary>
    /// Draws three distinct indices by rejection. For example, with 5 descriptions, the draws 2, 2,
    /// 4, 0 give [2, 4, 0]. At least three descriptions are needed, or the loop cannot finish.
    /// </summary>
    private List<int> getRandomMissionsIDs()
    {
        List<int> missionsIDsPicked = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            int randomMissionId = 0;
            do
            {
                randomMissionId = UnityEngine.Random.Range(0, list_missions.missionDescriptions.Length);
            } while (missionsIDsPicked.Contains(randomMissionId));
            missionsIDsPicked.Add(randomMissionId);
        }
        return missionsIDsPicked;
    }

    /// <summary>
    /// Runs every frame: the time left until midnight. At 13:20:45 this gives 10, 39 and 15.
    /// </summary>
    void UpdateTime() {
        System.TimeSpan left = System.DateTime.Today.AddDays(1) - System.DateTime.Now;
        // The span is under one day, so Hours alone is enough. "00" pads to two digits, for
        // example 5 becomes "05".
        hour = left.Hours.ToString("00");
        minute = left.Minutes.ToString("00");
        second = left.Seconds.ToString("00");

        // Language text 2 is used as the format string, with hours, minutes and seconds as
        // arguments 0, 1 and 2.
        SubtitleDailyMission.text = string.Format(SC_LanguageManager.GetText(2), hour, minute, second);
    }

    //AnimationApparition
    IEnumerator MissionsApparitions()
    {
        //Desactive le display de tout sinon ca flash grave
        foreach(Transform t in ElementDailyMission)
        {
            t.localScale = Vector3.zero;
        }

        // Four elements are needed. Pops start at 0, 0.1, 0.2 and 0.3 s and each lasts 0.25 s, so
        // the last one ends at about 0.55 s, which is when the mission progress animations begin.
        StartCoroutine(ObjectPop(.25f, ElementDailyMission[0]));
        yield return new WaitForSeconds(.1f);
        StartCoroutine(ObjectPop(.25f, ElementDailyMission[1]));
        yield return new WaitForSeconds(.1f);
        StartCoroutine(ObjectPop(.25f, ElementDailyMission[2]));
        yield return new WaitForSeconds(.1f);
        StartCoroutine(ObjectPop(.25f, ElementDailyMission[3]));
        yield return new WaitForSeconds(.25f);
        li_Sc_Missions[0].StartMissionUpdateAnimation();
        li_Sc_Missions[1].StartMissionUpdateAnimation();
        li_Sc_Missions[2].StartMissionUpdateAnimation();
    }

    IEnumerator ObjectPop(float duration, Transform _t_Object)
    {
        // Activating the element here lets an element that starts inactive appear once its pop
        // begins.
        _t_Object.gameObject.SetActive(true);

        // duration is the pop length in seconds; the scale follows animationPop over a ratio from 0
        // to 1.
        float StartTime = Time.time;
        while (Time.time <= StartTime + duration)
        {
            // For example, with a duration of 0.25, a frame 0.125 s in evaluates the curve at 0.5.
            float Ratio = (Time.time - StartTime) / duration;
            float scale = 1 * animationPop.Evaluate(Ratio);
            _t_Object.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }

        // The loop can exit on a frame whose ratio is below 1, so the final scale is forced to
        // exactly one.
        _t_Object.localScale = Vector3.one;
    }
}
