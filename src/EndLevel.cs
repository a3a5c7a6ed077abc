/*
 * Marks the finish line. On Start it places 15 distance labels under a parent. When a tagged
 * collider enters, it ends the race for the player or for an AI. The player's finish plays a
 * sound, hides the rank displays and raises OnPlayerReachEnd. An AI's finish switches that AI into
 * its air-finish mode. CanTrigger is cleared each time, so each racer can finish only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndLevel : MonoBehaviour
{
    public static EndLevel Instance { get; private set; }

    [SerializeField]
    private float fadeOutDuration = 1f;
    private MeshRenderer[] children;
    private List<Color> childrenBaseColors = new List<Color>();
    private Vector3 endPosition;

    public event System.Action OnPlayerReachEnd;

    public GameObject go_TextMesh_Prefab;
    public Transform textes_parent;
    void Awake()
    {
        Instance = this;
        children = GetComponentsInChildren<MeshRenderer>();
    }

    void Start()
    {
        endPosition = transform.position;

        // Labels are spaced 5.5278 units apart along local X and read 50, 100 … 750. For example,
        // i = 2 gives x ≈ 16.58 and the text 150.
        for (int i = 0; i < 15; i++)
        {


            TextMesh distanceLabel = Instantiate(go_TextMesh_Prefab, textes_parent).GetComponent<TextMesh>();
            distanceLabel.transform.localPosition = new Vector3(5.5278f + (5.5278f * i), 0.1f, -5.555641E-02f);

            distanceLabel.text = (50 + (i * 50)).ToString();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "CollideGripAndCoin")
            return;
        MainCharacter player = other.GetComponent<MainCharacter>();
        AI ai = other.GetComponent<AI>();

        // The player is checked first. The AI branch runs only when the collider has no player
        // component or that player cannot trigger.
        if (player != null && player.CanTrigger == true)
        {
            SC_SoundManager.PlaySoundEffect("unlockSkin", .5f);
            Rankings.Instance.DisableRankDisplays();
            player.CanTrigger = false;
            player.HasFinished = true;
            OnPlayerReachEnd?.Invoke();
        }
        else if (ai != null && ai.CanTrigger == true)
        {
            ai.CanTrigger = false;
            ai.HasFinished = true;
            ai.SetModeAirFinish();
        }
    }
}
