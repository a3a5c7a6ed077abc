/*
 * Every frameModulo frames, passes the serialized sweet-spot range and catch-up distance, both
 * measured in patterns, to the static AI.UpdateBattleSpeedMultipliers.
 */
using UnityEngine;

public class AiBattleManager : MonoBehaviour
{
    [SerializeField] private Vector2 battleSweetspotInPatterns = new Vector2(-1, 1);
    [SerializeField, Range(1, 5)] private float catchupDistanceInPatterns = 1;
    [SerializeField, Range(1,100)] private int frameModulo = 10;


    private int frame;
    
    void Update()
    {
        // frame starts at 0, so the first Update fires at once; resetting to 1 makes the next call
        // land when it counts back up to frameModulo, e.g. every 10th frame.
        if (frame % frameModulo == 0)
        {
            UpdateBattleMultipliers();
            frame = 1;
        }
        else
        {
            frame++;
        }
    }

    private void UpdateBattleMultipliers()
    {
        AI.UpdateBattleSpeedMultipliers(battleSweetspotInPatterns, catchupDistanceInPatterns);
    }
}
