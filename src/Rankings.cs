using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class Rankings : MonoBehaviour
{
    #region Ranking Class

    /// <summary>
    /// Per-rival place label and crown. Only the leader shows a crown, and the text is hidden then.
    /// </summary>
    class RankingAI
    {
        public Text text { get; private set; }
        public AI ai { get; private set; }
        int previousPosition;

        /// <summary>
        /// If crowns and "number order text" should be displayed <br></br>
        /// Setting this to false disables them until a reset
        /// </summary>
        bool rankIcons = true;

        public RankingAI(AI someAI)
        {
            previousPosition = 0;

            ai = someAI;
            text = someAI.GetComponentInChildren<Text>();
        }

        /// <summary>
        /// Update the ranking display
        /// </summary>
        /// <param name="place">Position</param>
        /// <param name="th">"Letters" version of position. Example: 1st, 2nd, 3rd, etc</param>
        public void Update(int place, string th)
        {
            // Skips redundant UI work when the place has not changed. previousPosition starts at
            // 0, which no real place uses, so the first call always draws.
            if (previousPosition == place)
                return;

            // The label text is set even with icons off, so it is already correct if icons come
            // back after a reset.
            text.text = place + th;

            if (rankIcons)
            {
                if (place == 1) //First Place
                {
                    ai.ToggleCrown(true);
                    text.gameObject.SetActive(false);
                }
                else if (place != 1)
                {
                    ai.ToggleCrown(false);
                    text.gameObject.SetActive(true);
                }
            }

            previousPosition = place;
        }

        /// <summary>
        /// Reset to original appearence and enable rank icons again
        /// </summary>
        public void Reset()
        {
            // Zero forces the next Update to redraw.
            previousPosition = 0;
            rankIcons = true;

            ai.ToggleCrown(false);
            text.gameObject.SetActive(false);
        }

        /// <summary>
        /// Disables rank icons from displaying until a reset <br></br>
        /// You can disable them before playing if rank text are not desired
        /// </summary>
        public void DisableRankIcons()
        {
            rankIcons = false;

            ai.ToggleCrown(false);
            text.gameObject.SetActive(false);
        }
    }

    #endregion

    List<RankingAI> rankingsPlaying = new List<RankingAI>();
    List<RankingAI> rankingsFinished = new List<RankingAI>();
    List<RankingAI> rankingsDied = new List<RankingAI>();
    bool displayRanks = true;

    public static Rankings Instance { get; private set; }
    public int playerRanking { get; private set; }
    /// <summary>
    /// Starts at 0 so the first real rank always counts as a change.
    /// </summary>
    int previousPosition = 0;

    Coroutine bumpUp;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Only racers in AI.members when Start runs are tracked. Later members never get a rank.
        foreach (AI ai in AI.members)
        {
            rankingsPlaying.Add(new RankingAI(ai));
        }
    }

    private void Update()
    {
        UpdateRankings();
    }

    /// <summary>
    /// Disables crowns and "number order text" from being displayed. Use this before the game starts <br></br>
    /// Permanent until a reset
    /// </summary>
    public void DisableRankDisplays()
    {
        displayRanks = false;

        foreach (var j in rankingsPlaying)
            j.DisableRankIcons();

        foreach (var j in rankingsFinished)
            j.DisableRankIcons();

        foreach (var j in rankingsDied)
            j.DisableRankIcons();
    }

    public string GetPlayerRankingString()
    {
        return playerRanking + GetPositionLetters(playerRanking);
    }

    void UpdateRankings()
    {
        #region Updating/Maintaining List

        //Makes sure all AI members that are still playing are updated and ordered correctly
        if (rankingsPlaying.Count > 0)
        {
            // Rivals that finished in the same frame are appended furthest first, so the finished
            // list keeps crossing order across frames.
            //Arrange finished players in correct order
            var finished = rankingsPlaying.Where(x => x.ai.HasFinished).OrderByDescending(o => o.ai.transform.position.z).ToList();
            foreach (var fi in finished)
            {
                //Remove from playing
                rankingsPlaying.Remove(fi);

                //Add to finished
                rankingsFinished.Add(fi);
            }
        }

        //Handling those that have died
        if (rankingsPlaying.Count > 0)
        {
            bool anyDied = false;
            // A rival that can no longer trigger is treated as knocked out and placed after
            // everyone still racing.
            var died = rankingsPlaying.Where(x => x.ai.CanTrigger == false).ToList();
            foreach (var di in died)
            {
                anyDied = true;

                //Remove from playing
                rankingsPlaying.Remove(di);

                //Add to died
                rankingsDied.Add(di);
            }

            //Order those that have died
            if (anyDied == true)
            {
                // Knocked-out rivals are re-sorted by z only when a new one joins, so the
                // player-dead branch can stop at the first one behind.
                rankingsDied = rankingsDied.OrderByDescending(o => o.ai.transform.position.z).ToList();
            }
        }

        //Arrange playing AI positions
        rankingsPlaying = rankingsPlaying.OrderByDescending(o => o.ai.transform.position.z).ToList();

        #endregion

        #region Analyzing Position Status

        //Updates the player's position ranking only when they are not at the finish line
        if (MainCharacter.Instance.HasFinished == false)
        {
            //Update player rank based on count of those that have finished + 1
            //If you are the 4th member to finish, then you'll be in 5th place
            playerRanking = 1 + rankingsFinished.Count;

            if (MainCharacter.Instance.CanTrigger == true) //If player is alive
            {
                for (int i = 0; i < rankingsPlaying.Count; i++)  //Loop through all alive AI members
                {
                    //If AI member is behind player, stop loop
                    if (rankingsPlaying[i].ai.transform.position.z <= MainCharacter.Instance.transform.position.z)
                        break;

                    playerRanking++;
                }
            }
            else //Player is dead
            {
                // A dead player is behind every rival still racing, so each one counts as ahead
                // without checking positions.
                playerRanking += rankingsPlaying.Count; //Add quickly because all alive AI are guaranteed in front

                for (int i = 0; i < rankingsDied.Count; i++) //Loop through all dead AI
                {
                    //If AI member is behind player, stop loop
                    if (rankingsDied[i].ai.transform.position.z <= MainCharacter.Instance.transform.position.z)
                        break;

                    playerRanking++;
                }
            }

            //Positions have changed and update the Player's position icons accordingly
            if (previousPosition != playerRanking)
            {
                if (playerRanking == 1)
                {
                    MainCharacter.Instance.ToggleCrown(true);
                }
                else if (playerRanking != 1)
                {
                   MainCharacter.Instance.ToggleCrown(false);
                }

                // A smaller number means the player moved up. Only gains play the bump, and a
                // running bump is stopped first so two never overlap.
                if (previousPosition > playerRanking)
                {
                    if (bumpUp != null)
                    {
                        StopCoroutine(bumpUp);
                    }

                    bumpUp = StartCoroutine(PlayerRank.Instance.AnimationBump());
                }

                previousPosition = playerRanking;
            }

        }

        #endregion

        //Counter. Keeps track of player positions
        int place = 0;

        for(int i = 0; i < rankingsFinished.Count; i++)
        {
            // Place numbers skip the player's rank so no rival shows the same number. Example:
            // with the player 2nd, rivals get 1, 3, 4.
            place = playerRanking == place + 1 ? place + 2 : place + 1;

            rankingsFinished[i].Update(place, GetPositionLetters(place));
        }

        for (int i = 0; i < rankingsPlaying.Count; i++)
        {
            place = playerRanking == place + 1 ? place + 2 : place + 1;

            rankingsPlaying[i].Update(place, GetPositionLetters(place));
        }

        for (int i = 0; i < rankingsDied.Count; i++)
        {
            place = playerRanking == place + 1 ? place + 2 : place + 1;

            rankingsDied[i].Update(place, GetPositionLetters(place));
        }
    }

    public void ResetRanks()
    {
        displayRanks = true;
        previousPosition = 0;

        // All racers go back into the racing list. The next Update re-sorts them.
        rankingsPlaying.AddRange(rankingsFinished);
        rankingsFinished.Clear();

        rankingsPlaying.AddRange(rankingsDied);
        rankingsDied.Clear();

        foreach (var i in rankingsPlaying)
            i.Reset();
    }

    /// <summary>
    /// Any place above 3 uses the same suffix, text 35.
    /// </summary>
    string GetPositionLetters(int pos)
    {
        switch (pos)
        {
            case 1:
                return SC_LanguageManager.GetText(32);
            case 2:
                return SC_LanguageManager.GetText(33);
            case 3:
                return SC_LanguageManager.GetText(34);
            default:
                return SC_LanguageManager.GetText(35);
        }
    }
}
