/*
 * Builds each level inside levelContainer from a comma-separated rules asset. CreateLevel lists
 * the rings already in the container and clears it. It then fills a new Level's pattern counts
 * from the sheet row of the nearest tier at or below the level number, and lets the Level
 * generate. After that it thins the new rings, spawns coins on waypoints and along kept rings'
 * flight arcs, and sets AI speed from the same row. Awake publishes the singleton and reads the
 * tier column; Start hooks the end trigger, whose handler raises victory or defeat by the player's
 * rank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
  /// <summary>
  /// Assigned in Awake, so it refers to whichever LevelManager woke last.
  /// </summary>
  public static LevelManager Instance { get; private set; }
  [SerializeField] private EndLevel endLevel;
  [SerializeField] private TextAsset levelRules;
  [SerializeField] private Transform fireWorks;
  [SerializeField] private Coin coinPrefab;
  [SerializeField] private GameObject[] go_ld_prefabs;
  [SerializeField, Range(0.1f, 1)] private float coinSpawnTimeDistance = 0.1f;
  [SerializeField, Range(0, 1)] private float delayBeforeCoinSpawnRing = 0.3f;
  [SerializeField, Range(0.1f, 3)] private float durationOfCoinSpawnRing = 2;
  [SerializeField, Range(0.1f, 5)] private float fireworksDelay = 1;

  private Coroutine myFireWorksCoroutine;
  private Transform myFireworksInstance;
  private char rowSeparator = '\n', columnSeparator = ',';
  /// <summary>
  /// First-column level numbers of every sheet row from index 2 on, filled by ReadLevelTiers and
  /// searched by GetCloserLevel.
  /// </summary>
  private List<int> levelTiers = new List<int>();
  private PatternManager patternManager;

  [SerializeField] private CoinPatterns myCoinPatterns;
  /// <summary>
  /// Level ids are offset by this before any sheet lookup, so id 0 looks up sheet level 1.
  /// </summary>
  private const int FIRST_LEVEL = 1;

  [SerializeField] public Transform levelContainer;
  public event Action OnPlayerVictory;
  public event Action OnPlayerDefeat;

  private void Awake()
  {
    Instance = this;
    ReadLevelTiers();
  }

  private void Start()
  {
    patternManager = PatternManager.Instance;
    endLevel.OnPlayerReachEnd += EndLevel_OnPlayerReachEnd;
  }

  public void ResetEnvironement()
  {
    // Stopping the coroutine only halts the replay loop; the spawned fireworks object is destroyed
    // separately on the next line.
    if (myFireWorksCoroutine != null) StopCoroutine(myFireWorksCoroutine);

    if (myFireworksInstance) Destroy(myFireworksInstance.gameObject);

    Grip.ResetGrips(false);
  }

  private void ClearLevelContainer()
  {
    // Destroy is deferred, so these children stay in the hierarchy until DetachChildren below
    // unparents them.
    for (int i = levelContainer.childCount - 1; i >= 0; i--)
    {
      Destroy(levelContainer.GetChild(i).gameObject);
    }
    // Destroy waits for the end of the frame: the old level leaves the container now, so the new
    // level's coin waypoints are counted alone.
    levelContainer.DetachChildren();
  }

  /// <summary>
  /// Calcul la liste de gouvernes retirées ici pour ne pas retirées de nouvelle gouvernes
  /// (en effet une fois la liste de gouvernes retirées généré cela averté les calculs génerer plus tard)
  /// </summary>
  private List<Ring> ListOfRemovedRings()
  {
    // Only active Ring components are returned, since the default GetComponentsInChildren overload
    // skips inactive objects.
    return levelContainer.GetComponentsInChildren<Ring>().ToList();
  }

  public void InitFireworks(Vector3 position)
  {
    // The handle is kept so ResetEnvironement can stop this loop.
    myFireWorksCoroutine = StartCoroutine(FireWorks(position));
  }

  /// <summary>
  /// Spawns the fireworks once, waits fireworksDelay, then every fireworksDelay restarts any child
  /// particle system that has stopped; it never ends on its own and runs until stopped.
  /// </summary>
  IEnumerator FireWorks(Vector3 position)
  {
    myFireworksInstance = Instantiate(fireWorks, position, fireWorks.rotation);
    List<ParticleSystem> myParticles = myFireworksInstance.GetComponentsInChildren<ParticleSystem>().ToList();

    yield return new WaitForSeconds(fireworksDelay);
    while (true)
    {
      foreach (ParticleSystem ps in myParticles)
      {
        if (!ps.isPlaying) ps.Play();
      }
      yield return new WaitForSeconds(fireworksDelay);
    }
  }

  /// <summary>
  /// Rows 0 and 1 are skipped as headers; every later row must start with an integer, or int.Parse
  /// throws.
  /// </summary>
  private void ReadLevelTiers()
  {
    string[] rows;
    rows = levelRules.text.Split(rowSeparator);

    levelTiers = new List<int>();
    for (int i = 2; i < rows.Length; i++)
    {
      string[] columns = rows[i].Split(columnSeparator);
      levelTiers.Add(int.Parse(columns[0]));
    }
  }

  /// <summary>
  /// Returns the index of the first data row whose first column equals closerLevel; when none
  /// matches it returns 0, so callers then read the header row.
  /// </summary>
  private int GetRowID(string[] rows, int closerLevel)
  {
    for (int i = 2; i < rows.Length; i++)
    {
      string[] columns = rows[i].Split(columnSeparator);

      if (float.Parse(columns[0]) == closerLevel) return i;
    }
    Debug.LogWarning("Warning : This level isn't in the sheet");
    return 0;
  }
  public void CreateLevel(int level)
  {
    // The removed rings are listed before clearing the level container,
    // to not list again the rings.
    List<Ring> ringList = ListOfRemovedRings();
    ClearLevelContainer();

    Level newLevel = new Level { id = level };

    // Pattern counts must be set before Init generates, and the handler is attached before Init so
    // it is in place however early Init raises OnLevelDesigned.
    FillLevelInfos(ref newLevel);
    newLevel.OnLevelDesigned += NewLevel_OnLevelDesigned;
    newLevel.Init(levelContainer); // Level generation.

    // Runs after Init because it works only on rings Init just created; rings from the old level
    // are excluded through ringList.
    List<Ring> keptRings = RemoveSomeRings(newLevel, ringList);

    SpawnCoins(newLevel, keptRings); // Only the kept rings get their coins.

    SetAiSpeeds(newLevel);
  }

  private void SpawnCoins(Level currentChunkLevel, List<Ring> ringList)
  {
    // Patterns coins.
    int waypointCount = 0;
    // Waypoints are every descendant Transform tagged WaypointCoins, in hierarchy order.
    var waypoints = levelContainer.gameObject.GetComponentsInChildren<Transform>().Where(r => r.tag == "WaypointCoins").ToList();
    foreach (Transform waypoint in waypoints)
    {
      waypointCount++;
      // Only the 2nd, 4th, 6th… waypoint gets a pattern, and only for the "normal" or "greyBumper"
      // test values; the integer Random.Range excludes its max, so the index stays in range.
      if (waypointCount % 2 == 0 && (SC_AbTestingManager.s_testing_value == "normal" || SC_AbTestingManager.s_testing_value == "greyBumper"))
      {
        Instantiate(myCoinPatterns.patterns[UnityEngine.Random.Range(0, myCoinPatterns.patterns.Count)], waypoint);
      }
    }

    // Rings coins.
    foreach (Ring ring in ringList)
    {
      // One container per ring, placed at the ring and parented to the ring's parent, holds all of
      // that ring's coins.
      GameObject containerCoins = new GameObject("Canon Coins Container");
      containerCoins.transform.position = ring.transform.position;
      containerCoins.transform.rotation = Quaternion.identity;
      containerCoins.transform.SetParent(ring.transform.parent);

      Vector3 position = ring.transform.position;
      // Launch velocity is the ring's propulsion direction scaled to ringSpeed; gravity pulls
      // straight down.
      Vector3 speed = ring.propulsion.normalized * ring.ringSpeed;
      Vector3 accel = MainCharacter.Instance.gravity * Vector3.down;
      float firstArcTime = 0;

      // First arc steps to 0.7 s with gravity scaled by 1.5; firstArcTime keeps its final value so
      // the second loop can continue the delay count from it.
      for (; firstArcTime < .7f; firstArcTime += coinSpawnTimeDistance)
      {
        // Velocity is updated before position on each step. With defaults of 0.1 s steps and a 0.3
        // s delay, coins land at the steps where firstArcTime is about 0.4, 0.5 and 0.6.
        speed += accel * coinSpawnTimeDistance * 1.5f;
        position += speed * coinSpawnTimeDistance;

        // A break leaves firstArcTime at that step's value, which then shifts the delay test of
        // the second arc.
        if (position.z >= EndLevel.Instance.transform.position.z) break; // end of level

        // Skip the first Xs coins
        if (firstArcTime > delayBeforeCoinSpawnRing)
        {
          // Coin instantiation
          Instantiate(coinPrefab, position, Quaternion.Euler(0, 0, 90), containerCoins.transform);
        }
      }

      // The second arc restarts from the ring and jumps straight to 0.7 s in one step: velocity
      // gains gravity × 0.7 × 0.98, then position advances by that velocity × 0.7. After that it
      // steps on with gravity scaled by 1.02.
      position = ring.transform.position;
      speed = ring.propulsion.normalized * ring.ringSpeed;
      accel = MainCharacter.Instance.gravity * Vector3.down;
      speed += accel * .7f * .98f; // accel xy : 1.02f

      position += speed * 0.7f;

      for (float t = 0; t < durationOfCoinSpawnRing; t += coinSpawnTimeDistance)
      {
        speed += accel * coinSpawnTimeDistance * 1.02f;
        position += speed * coinSpawnTimeDistance;

        if (position.z >= EndLevel.Instance.transform.position.z) break; // end of level

        // With firstArcTime near 0.7 and the default delay of 0.3, the threshold is about -0.4, so
        // every step gets a coin. If the first arc stopped early, for example at 0.2, only steps
        // with t above 0.1 get one.
        if (t > delayBeforeCoinSpawnRing - firstArcTime)
        {
          Instantiate(coinPrefab, position, Quaternion.Euler(0, 0, 90), containerCoins.transform);
        }
      }
    }
  }

  /// <summary>
  /// Takes the new rings sorted by z and keeps the pattern by index mod 4: 0 is kept, 2 is swapped
  /// for a random go_ld prefab, 1 and 3 are destroyed. With 8 rings, it keeps 0 and 4, swaps 2 and
  /// 6, and destroys 1, 3, 5 and 7.
  /// </summary>
  private List<Ring> RemoveSomeRings(Level currentChunkLevel, List<Ring> removedRings)
  {
    List<Ring> Allrings = levelContainer.GetComponentsInChildren<Ring>().ToList();
    Allrings = Allrings.Except(removedRings).ToList();

    // Sorting.
    Allrings = Allrings.OrderBy(x => x.transform.position.z).ToList(); // ordre croissant

    // Removing some rings.
    for (int i = 0; i < Allrings.Count; i++)
    {
      if (i % 4 == 2) // GO_LD instantiation on remove the ring.
      {
        GameObject ld = Instantiate(go_ld_prefabs[UnityEngine.Random.Range(0, go_ld_prefabs.Length)], Allrings[i].transform.parent);
        ld.transform.position = Allrings[i].gameObject.transform.position; // transform.position = null is not a transform, but position is good.

        Destroy(Allrings[i].gameObject);
        // Destroy is deferred, so the ring still compares non-null this frame; the explicit null
        // lets RemoveAll below drop the slot.
        Allrings[i] = null;
      }
      else if (i % 4 != 0)
      {
        // Supression.
        Destroy(Allrings[i].gameObject);
        Allrings[i] = null;
      }
    }
    Allrings.RemoveAll(n => n == null);

    return Allrings;
  }

  private void SetAiSpeeds(Level level)
  {
    int closerLevel = GetCloserLevel(FIRST_LEVEL + level.id);

    string[] rows = levelRules.text.Split(rowSeparator);
    int levelRow = GetRowID(rows, closerLevel);
    string[] columns = rows[levelRow].Split(columnSeparator);
    // Column 7 keeps only its digits and is divided by 100, so "85%" gives 0.85. A decimal point
    // is stripped too, so values must be whole percentages.
    AI.UpdateSpeedMultipliers(float.Parse(Regex.Replace(columns[7], "[^0-9]", "")) / 100);
  }

  private void FillLevelInfos(ref Level level)
  {
    int closerLevel = GetCloserLevel(FIRST_LEVEL + level.id);// we add 1 because the first level in the table is #1

    string[] rows = levelRules.text.Split(rowSeparator);
    int levelRow = GetRowID(rows, closerLevel);
    string[] columns = rows[levelRow].Split(columnSeparator);
    // Columns 1 to 5 give each pattern type's share of these 12 patterns; "30%" gives 30 / 100 ×
    // 12 = 3.6, rounded to 4. The rounded counts need not add up to 12.
    level.patternCount = 12;

    level.patternTypesCount[0] = Mathf.RoundToInt(float.Parse(Regex.Replace(columns[1], "[^0-9]", "")) / 100 * level.patternCount);
    level.patternTypesCount[1] = Mathf.RoundToInt(float.Parse(Regex.Replace(columns[2], "[^0-9]", "")) / 100 * level.patternCount);
    level.patternTypesCount[2] = Mathf.RoundToInt(float.Parse(Regex.Replace(columns[3], "[^0-9]", "")) / 100 * level.patternCount); // [BIG RING]
    level.patternTypesCount[3] = Mathf.RoundToInt(float.Parse(Regex.Replace(columns[4], "[^0-9]", "")) / 100 * level.patternCount);
    level.patternTypesCount[4] = Mathf.RoundToInt(float.Parse(Regex.Replace(columns[5], "[^0-9]", "")) / 100 * level.patternCount);
  }

  /// <summary>
  /// Walks down from level to 0 and returns the first value found in levelTiers. With tiers 1, 5
  /// and 10, level 7 gives 5; when nothing matches it warns and returns 0.
  /// </summary>
  private int GetCloserLevel(int level)
  {
    for (int i = level; i >= 0; i--)
    {
      for (int j = 0; j < levelTiers.Count; j++)
      {
        if (i == levelTiers[j]) return i;
      }
    }
    Debug.LogWarning("Warning : this level isn't in the sheet");
    return 0;
  }

  private void NewLevel_OnLevelDesigned(Level level)
  {
    // Unsubscribes itself, so each Level moves the end marker once.
    level.OnLevelDesigned -= NewLevel_OnLevelDesigned;

    // Only z moves to the last pattern's z; x and y keep the end marker's current values.
    Vector3 newWorldPosition = new Vector3 { x = endLevel.transform.position.x, y = endLevel.transform.position.y, z = level.LastPatternPosition.z };
    endLevel.transform.position = newWorldPosition;

  }

  private void EndLevel_OnPlayerReachEnd()
  {
    SC_CinematicCamera.instance.StartFinishCinematic();

    // The cinematic starts in both cases; only rank 1 counts as victory.
    if (Rankings.Instance.playerRanking == 1) OnPlayerVictory?.Invoke();
    else OnPlayerDefeat?.Invoke();
  }

  private void OnDestroy()
  {
    endLevel.OnPlayerReachEnd -= EndLevel_OnPlayerReachEnd;
  }
}
