/*
 * Scriptable asset holding an editable array of mission descriptions.
 */
using UnityEngine;

[CreateAssetMenu]
public class SC_DailyMissionsList : ScriptableObject
{
    public MissionDescription[] missionDescriptions;

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
