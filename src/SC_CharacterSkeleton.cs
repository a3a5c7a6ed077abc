/*
 * Finds the player or AI controller on this object or a parent at Awake. It then forwards the end
 * of the pistol animation to each controller found, so one skeleton script serves both kinds of
 * rig.
 */
using UnityEngine;

public class SC_CharacterSkeleton : MonoBehaviour {

    /*
     * This script passes the end of the pistol animation on to the character controllers.
    */

    private MainCharacter _charController;
    private AI _aiController;

    [HideInInspector]
    public Animator animator;

    public Transform t_right_hand;
    public Transform t_left_hand;
    public Transform t_right_foot;
    public Transform t_left_foot;
    public Transform t_left_shoulder;

    void Awake()
    {
        _charController = GetComponentInParent<MainCharacter>();
        _aiController = GetComponentInParent<AI>();
        animator = GetComponent<Animator>();
    }

    public void ResetRotationAtPistolEnd()
    {
        // If neither controller was found, this call does nothing.
        if (_charController != null)
        {
            _charController.ResetRotationAtPistolEnd();
        }

        if (_aiController != null)
        {
            _aiController.ResetRotationAtPistolEnd();
        }
    }
}
