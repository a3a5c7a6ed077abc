using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sets ground as singleton
/// Manages a trigger zone underneath the ground where all the enemy and player falls die
/// </summary>
public class Ground : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last Ground to wake becomes the instance.
    /// </summary>
    public static Ground Instance { get; private set; }
    
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    ///  Trigger zone under the ground
    ///  Kills the character entering the trigger
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        MainCharacter main = other.GetComponent<MainCharacter>();
        AI ai = other.GetComponent<AI>();
        // The main character is checked first; the AI branch runs only when that check fails.
        if (main != null && main.CanTrigger)
        {
            main.Die();
        }
        else if (ai != null && ai.CanTrigger)
        {
            ai.Die();
        }
    }
}
