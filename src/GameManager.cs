/*
 * Runs one level of the game from setup to payout. Start caches the player, camera, UI and level
 * singletons, subscribes to their end-of-race, death, boost and coin events, then builds the level
 * seeded by the saved level number. During play, each coin pickup raises collectedCoins, speed
 * boosts and race endings start a slow-motion coroutine on Time.timeScale, and Update turns
 * obstacles between player and camera transparent. Ending events add a fixed bonus and later show
 * the win or loss screen. The collect button then moves collectedCoins into currentCoins, saves,
 * and fades into a freshly built level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
    [HeaderAttribute("References")]
    [SerializeField]
    private MainCamera mainCamera;
  


    [HeaderAttribute("Obstacle Transparency")]
    [SerializeField]
    private Material obstacleOpaque;
    [SerializeField]
    private Material obstacleTransparent;
    [SerializeField]
    private float fadeDuration;

    private MainCharacter player;
    private Camera cam;
    private UIManager uiManager;
    private LevelManager levelManager;

    public GameObject _endCoinsRewoard;
    public GameObject _doubleCoins;
    public GameObject _shopGetCOINS;
    public GameObject _recive;

    /// <summary>
    /// Coin balance shown on the HUD; ResetGame reloads it from the save, so it matches the stored
    /// i_Coins at the start of every run.
    /// </summary>
    public int currentCoins { get; private set; }
    /// <summary>
    /// Coins earned in the current run that have not yet been added to currentCoins; ResetGame
    /// zeroes it and the collect animation drains it.
    /// </summary>
    public int collectedCoins { get; private set; }

    [SerializeField]
    private float end_slowMoSpeed = 0.1f;
    [SerializeField]
    private float end_slowMoDuration = 1f;
    public float winDelay { get; private set; } = 2.0f;
    public float loseDelay { get; private set; } = 2.0f;
    [SerializeField]
    private float zoom_slowMoSpeed = 0.1f;
    [SerializeField]
    private float zoom_slowMoDuration = 1f;
    /// <summary>
    /// Maps slow-motion progress from 0 to 1 onto the blend between normal speed and the target
    /// time scale; the default eases in and out.
    /// </summary>
    [SerializeField]
    private AnimationCurve slowMoCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    //WIN/LOSE
    public bool gameWon { get; private set; }

    //COINS
    [HeaderAttribute("Coins")]
    [SerializeField]
    private int coinsEarnedOnEndOfGame = 5;

    public static GameManager Instance { get; private set; }


    /// <summary>
    /// Obstacles made transparent by the previous frame's cast; whichever of them the current cast
    /// no longer hits is switched back to opaque.
    /// </summary>
    private List<Obstacle> _previousHits = new List<Obstacle>();
    /// <summary>
    /// Obstacles hit in the current frame, copied into _previousHits at the end of
    /// AdjustObstaclesOpacity and then cleared.
    /// </summary>
    private List<Obstacle> _currentHits  = new List<Obstacle>();

    /// <summary>
    /// Raised on each coin pickup with the number of coins added: 2 while the UI's double mode is
    /// on, otherwise 1.
    /// </summary>
    public static event Action<int> OnCoinPickupOccured;

    //MONOBEHAVIOUR METHODS

    void Awake()
    {
        Instance = this;
    }

    // Coin.OnPicked is static, so it must not keep a destroyed GameManager.
    void OnDestroy()
    {
        Coin.OnPicked -= Coin_OnPicked;
    }

    void Start()
    {
        // Reading the other singletons in Start rather than Awake lets every object's Awake run
        // first, which is also when this class assigns its own Instance.
        player = MainCharacter.Instance;
        cam = Camera.main;
        uiManager = UIManager.Instance;
        levelManager = LevelManager.Instance;

        //EVENT SUBSCRIBTION
        uiManager.OnClickCollect += UIManager_OnClickCollect;
        levelManager.OnPlayerVictory += LevelManager_OnEndReached;
        levelManager.OnPlayerDefeat += LevelManager_OnEndReachedTooLate;
        Coin.OnPicked += Coin_OnPicked;
        player.OnCouldDie += Player_OnCouldDie;
        player.OnDie += Player_OnDie;
        player.OnPlayerGroundVictory += Player_OnGroundVictory;
        player.OnPlayerGroundDefeat += Player_OnGroundDefeat;
        player.OnSpeedBoostTaken += Player_OnSpeedBoostTaken;

        //DAILY MISSION
        if(SC_SaveManager.saveContainer.b_isFirstLaunch)
        {
            SC_SaveManager.saveContainer.b_isFirstLaunch = false;
            SC_SaveManager.Save();
        }
        else
        {
            SC_DailyMission.instance.DisplayDailyMission(true,SC_DailyMission.e_statecalled.start);
        }




        // Level building comes after the subscriptions above, and it ends with ResetGame, which
        // resets the whole run state.
        InitGameLevel();
    }



    void Update()
    {


        // Key shortcuts: Space restarts the current run without rebuilding the level. N sets the
        // saved level to 51, O sets it to 1 and Y adds 10; each is saved at once but takes effect
        // only when the level is next built.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            ResetGame();
        }   

        if(Input.GetKeyDown(KeyCode.N))
        {
            SC_SaveManager.saveContainer.i_levels = 51;
            SC_SaveManager.Save();

        }
        if(Input.GetKeyDown(KeyCode.O))
        {
            SC_SaveManager.saveContainer.i_levels = 1;
            SC_SaveManager.Save();

        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            SC_SaveManager.saveContainer.i_levels = SC_SaveManager.saveContainer.i_levels + 10;
            SC_SaveManager.Save();

        }



        if (Input.GetKeyUp(KeyCode.Escape))
        {
            //Android
            if (SdkSystem.Instance.IsSupportExit())
            {
                SdkSystem.Instance.Exit();
            }
        }

        // Runs every frame so that obstacle transparency follows the camera continuously.
        AdjustObstaclesOpacity();
    }

    public void MultiplyCollectedCoins(int mult)
    {
        // Scales only the uncollected run total, for example 12 coins with mult 3 become 36;
        // currentCoins is untouched until collection.
        collectedCoins *= mult;
        UIManager.Instance.UpdateCollectedCoinsHud(0, true);
    }

    public void SpendCoins(int _quantity)
    {
        // The new balance is written into the save container and stored at once, so a purchase
        // persists even if the game stops right after.
        currentCoins -= _quantity;
        SC_SaveManager.saveContainer.i_Coins = currentCoins;
        uiManager.UpdateCoinsHud(currentCoins);
        SC_SaveManager.Save();
    }

    public void CollectCoins(int _quantity)
    {
        // The coroutine saves the final balance before it starts; only the HUD count-up takes
        // about one second.
        StartCoroutine(CollectCoinsCountdownAdditive(1f,_quantity));
    }

    //OBSTACLE TRANSPARENCY
    private void AdjustObstaclesOpacity()
    {
        // A capsule of radius 1 spans from one unit past the player's left shoulder, toward the
        // camera, up to the camera position. It is swept further along that direction, so any
        // Environement collider in the view line is hit; triggers are ignored.
        Vector3 directionToCamera = cam.transform.position - player.transform.position;
        RaycastHit[] results = Physics.CapsuleCastAll(player.sc_CharSkel_current.t_left_shoulder.position + directionToCamera.normalized, cam.transform.position, 1, directionToCamera, Mathf.Infinity, LayerMask.GetMask(new string[] { "Environement" }), QueryTriggerInteraction.Ignore);
        if(results.Length != 0)
        {
            for(int i = 0; i < results.Length; i++)
            {
                _obs = results[i].transform.gameObject.GetComponent<Obstacle>();

                if(_obs != null)
                {
                    // Remove returns false only for obstacles that were not already transparent,
                    // so each one switches material on the first frame it blocks the view rather
                    // than every frame.
                    if (_previousHits.Remove(_obs) == false)
                    {
                        _obs.ChangeMaterial(obstacleTransparent);
                    }

                    _currentHits.Add(_obs);
                }
            }
        }

        // Anything still left in _previousHits was blocking last frame but is not now, so it goes
        // back to the opaque material.
        if(_previousHits.Count != 0)
        {
            foreach (Obstacle item in _previousHits)
            {
                // Obstacles destroyed since last frame compare equal to null in Unity and are
                // skipped.
                if(item != null)
                {
                    item.ChangeMaterial(obstacleOpaque);
                }
            }

            _previousHits.Clear();
        }

        // A copy is taken because _currentHits is cleared and reused on the next frame.
        _previousHits = new List<Obstacle>(_currentHits);
        _currentHits.Clear();
    }



    //UTILITIES
    private Obstacle _obs;

    /// <summary>
    /// Restores run state without rebuilding the level. The win flag and run coins go to zero and
    /// the balance is reloaded from the save. Then the player, AI, rankings, environment, cinematic
    /// camera and UI are reset in that order.
    /// </summary>
    private void ResetGame()
    {
        gameWon = false;
        collectedCoins = 0;
        currentCoins = SC_SaveManager.saveContainer.i_Coins;
        player.ResetCharacter();
        AI.ResetAll();
        Rankings.Instance.ResetRanks();
        levelManager.ResetEnvironement();
        SC_CinematicCamera.instance.ResetCameraCinematic();
        uiManager.ResetUI(SC_SaveManager.saveContainer.i_levels,currentCoins, collectedCoins);
    }

    private void DisplayLoss(bool _has_died = false)
    {
        // Hides the HUD and forces normal speed before the daily mission popup; _has_died picks
        // the onDie state over onLoss.
        UIManager.Instance.ShowHudScreen(false);
        NormalMotion();
        if(_has_died)
        {
            SC_DailyMission.instance.DisplayDailyMission(true, SC_DailyMission.e_statecalled.onDie);

        }
        else
        {
            SC_DailyMission.instance.DisplayDailyMission(true, SC_DailyMission.e_statecalled.onLoss);

        }
       
    }

    private void DisplayWin()
    {
        UIManager.Instance.ShowHudScreen(false);
        NormalMotion();
        SC_DailyMission.instance.DisplayDailyMission(true,SC_DailyMission.e_statecalled.onWin);

    }

    private void InitGameLevel()
    {
        // The level number is used as the seed and reapplied before each generation step. A level
        // therefore always gets the same curve, buildings and layout, no matter how many random
        // values the previous step drew.
        Random.State originalState = Random.state;
        int _level = SC_SaveManager.saveContainer.i_levels;
        Random.InitState(_level);
        SC_CurvedWorldManager.EnableCurvedWorld(true);
        SC_CurvedWorldManager.e_curved_state _local_curved = SC_CurvedWorldManager.SetUpRandomCurve(); //Level set up necessitate world to be curved or not
        Random.InitState(_level);

        Debug.Log("11111111111111111111");
        BuildingsSpawner.Instance.InitBuildings(_local_curved);
        Debug.Log("101010101011010");
        Random.InitState(_level);
        Debug.Log("2222222222222222222222222");
        levelManager.CreateLevel(_level);
        Debug.Log("333333333333333333333333");
        ResetGame();

        // The caller's random state is restored here, so MultiplyCoinEarn.RandomMultiplier and
        // later gameplay draw from it rather than from the level seed.
        Random.state = originalState;
        //Multiply my OR Double
        MultiplyCoinEarn.RandomMultiplier();
    }

    

    private void NormalMotion()
    {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Eases Time.timeScale from 1 toward targetedTimeScale over duration seconds of real time,
    /// then snaps back to 1.
    /// </summary>
    private IEnumerator SlowMo(float duration, float targetedTimeScale,MainCharacter.PossiblePause pause = null)
    {
        float elapsedTime = 0f;

        while(elapsedTime < duration)
        {
            // While the pause object asks for it, the coroutine waits without advancing and leaves
            // the current time scale in place.
            if(pause != null && pause.shouldPause)
            {
                yield return null;
                continue;
            }

            // Unscaled time is used because the lowered time scale would otherwise stretch the
            // effect itself.
            elapsedTime += Time.unscaledDeltaTime;
            // With the default curve, a duration of 1 and a target of 0.1, half a second in gives
            // Lerp(1, 0.1, 0.5) = 0.55.
            Time.timeScale = Mathf.Lerp(1f, targetedTimeScale, slowMoCurve.Evaluate(elapsedTime / duration));
            yield return null;
        }

        NormalMotion();
    }

    //ON VICTORY END
    private void UIManager_OnClickCollect()
    {
        StartCoroutine(CollectCoinsCountdownEnd(1.0f));
    }


    private IEnumerator CollectCoinsCountdownEnd(float lerpDuration)
    {
        // The saved level advances only on a win, before the save below, so a loss replays the
        // same level.
        if(MainCharacter.Instance.IsVictory)
        {
            MainCharacter.Instance.ResetDeathCountOnCurrentLevel();
            SC_SaveManager.saveContainer.i_levels++;
        }

        // The final balance is saved before the animation, so the stored total is correct even if
        // the count-up is cut short.
        SC_SaveManager.saveContainer.i_Coins = currentCoins + collectedCoins;
        SC_SaveManager.Save();

        float startTime = Time.timeSinceLevelLoad;
        int amountToCollect = collectedCoins;

        while (Time.timeSinceLevelLoad < startTime + lerpDuration && collectedCoins > 0)
        {
            // Each step moves about 1% of the starting amount, and at least 1. For example, 250
            // coins move 2 at a time every 0.02 s. The loop stops after lerpDuration seconds,
            // about 50 steps at most, even if coins remain.
            int smoothOutCollect = amountToCollect / 100;
            if(smoothOutCollect == 0)
            {
                smoothOutCollect = 1;
            }
            int realQuantityCollected = smoothOutCollect > collectedCoins ? collectedCoins : smoothOutCollect;
            currentCoins += realQuantityCollected;
            collectedCoins -= realQuantityCollected;
            uiManager.UpdateCoinsHud(currentCoins);
            uiManager.UpdateCollectedCoinsHud(collectedCoins);
            yield return new WaitForSeconds(0.02f);
        }

        // Whatever the timed loop left behind is added in one go, so the HUD always ends on the
        // saved total.
        currentCoins += collectedCoins;
        collectedCoins = 0;
        uiManager.UpdateCoinsHud(currentCoins);
        uiManager.UpdateCollectedCoinsHud(collectedCoins);
        yield return new WaitForSeconds(1.5f);
        // The win flag is read before LevelBlackFade, which is handed InitGameLevel to run.
        bool victory = MainCharacter.Instance.IsVictory;

        uiManager.LevelBlackFade(InitGameLevel);
        yield return new WaitForSeconds(.3f) ;
     


      
        int newLevel = SC_SaveManager.saveContainer.i_levels;

        //SHOW WHEEEL OF FOURTUNE
        if (newLevel % 4 == 0 & victory)
        {
            StartCoroutine(uiManager.ObjectPop(0.3f, UIManager.Instance.whellOfFortuneScreen.transform.Find("PopupParent")));
            UIManager.Instance.whellOfFortuneScreen.SetActive(true);
            yield break;
        }


        //TRY SHOW DAILY REWARD
        SC_DailyReward.Instance.TryShowDailyReward();



    }




    private IEnumerator CollectCoinsCountdownAdditive(float lerpDuration,int amountToCollect)
    {    
        // Same count-up as at level end, but for an explicit amount added straight to
        // currentCoins; collectedCoins is left untouched and the save happens first.
        SC_SaveManager.saveContainer.i_Coins = currentCoins + amountToCollect;
        SC_SaveManager.Save();

        float startTime = Time.timeSinceLevelLoad;
        int remainingToCollect = amountToCollect;
        
        while (Time.timeSinceLevelLoad < startTime + lerpDuration && remainingToCollect > 0)
        {
            int smoothOutCollect = amountToCollect / 100;
            if (smoothOutCollect == 0)
            {
                smoothOutCollect = 1;
            }
            int realQuantityCollected = smoothOutCollect > remainingToCollect ? remainingToCollect : smoothOutCollect;
            currentCoins += realQuantityCollected;
            remainingToCollect -= realQuantityCollected;
            uiManager.UpdateCoinsHud(currentCoins);
            yield return new WaitForSeconds(0.02f);
        }

        // Remaining coins are added before the shop's unlock button is refreshed, so the button
        // sees the final balance.
        currentCoins += remainingToCollect;

        SC_ShopScreen.Instance.PrepareUnlockButton();
        
        uiManager.UpdateCoinsHud(currentCoins);
    }

    //EVENT CALLBACKS

    private void EndOfGame(bool win)
    {
        //SET UP END UI
        gameWon = win;
        // Every ending, win or loss, adds coinsEarnedOnEndOfGame (5 by default) on top of the
        // coins picked up.
        collectedCoins += coinsEarnedOnEndOfGame;
        uiManager.UpdateCollectedCoinsHud(collectedCoins);
    }

    private void Player_OnCouldDie(MainCharacter.PossiblePause pause)
    {
        // Starts the end slow motion, which holds still while the passed pause object reports
        // shouldPause.
        StartCoroutine(SlowMo(end_slowMoDuration, end_slowMoSpeed, pause));
    }

    // ON DIE
    private void Player_OnDie(bool delayNeeded)
    {
        EndOfGame(false);
        // With delayNeeded, the loss screen waits loseDelay seconds of scaled time; otherwise it
        // appears at once.
        if (delayNeeded)
        {
            StartCoroutine(CallDisplayLossWithDelay(true,loseDelay));
        }
        else
        {
            DisplayLoss(true);
        }
        
        
    }

    private IEnumerator CallDisplayLossWithDelay(bool _b_has_died,float _f_delay)
    {
        yield return new WaitForSeconds(_f_delay);
        DisplayLoss(_b_has_died); 
    }

    private void Player_OnGroundVictory()
    {
        EndOfGame(true);
        //Play animation
        SC_SoundManager.PlaySoundEffect("landing",.5f);
        // Invoke counts scaled time, so the win screen appears winDelay game seconds later.
        Invoke(nameof(DisplayWin), winDelay);
        levelManager.InitFireworks(player.transform.position);
    }

    private void Player_OnGroundDefeat()
    {
        EndOfGame(false);
        //Play animation 
        SC_SoundManager.PlaySoundEffect("landing", .5f);
        StartCoroutine(CallDisplayLossWithDelay(false,loseDelay));
    }

  

    private void Player_OnSpeedBoostTaken()
    {
        StartCoroutine(SlowMo(zoom_slowMoDuration, zoom_slowMoSpeed));
        mainCamera.StartZoomFade(zoom_slowMoDuration);
    }

    //Methods to call on button press

    public void WatchAdDeathSkipLevel()
    {
        // Skips the level after an ad. The level advances, run coins are banked without animation
        // and saved, then the fade rebuilds the level, whose ResetGame zeroes collectedCoins and
        // reloads the balance.
        MainCharacter.Instance.ResetDeathCountOnCurrentLevel();
        SC_SaveManager.saveContainer.i_levels++;
        SC_SaveManager.saveContainer.i_Coins = currentCoins + collectedCoins;
        SC_SaveManager.Save();

        uiManager.LevelBlackFade(InitGameLevel);
    }

    public void SpeedBoost()
    {
        StartCoroutine(SlowMo(zoom_slowMoDuration, zoom_slowMoSpeed));
    }
    public void SpeedBoost2(float _duration)
    {
        StartCoroutine(SlowMo(_duration, zoom_slowMoSpeed));
    }
   
    //EVENT CALLBACKS
    private void LevelManager_OnEndReachedTooLate()
    {
        //End gameplay
        //Slow down animation
        StartCoroutine(SlowMo(end_slowMoDuration, end_slowMoSpeed));
        // A late arrival marks the player as losing; the on-time handler below passes true
        // instead.
        player.SetEndStatus(false);
        player.SetModeAirFinish();
    }

    private void LevelManager_OnEndReached()
    {
        StartCoroutine(SlowMo(end_slowMoDuration, end_slowMoSpeed));
        player.SetEndStatus(true);
        player.SetModeAirFinish();
    }

    public void AddCoinsCustom(int _i_quantity)
    {
        // Adds to the run total without refreshing the HUD or raising OnCoinPickupOccured.
        collectedCoins += _i_quantity;
    }

    private void Coin_OnPicked(Coin coin)
    {
        // Double mode counts each picked coin as 2.
        if (UIManager.Instance.isDouble)
        {
            collectedCoins += 2;
            OnCoinPickupOccured?.Invoke(2);
        }
        else
        {
            collectedCoins++;
            OnCoinPickupOccured?.Invoke(1);
        }
    }
}
