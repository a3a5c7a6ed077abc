/*
 * Holds a public reference to the character's current SC_CharacterSkeleton.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
    public SC_CharacterSkeleton sc_CharSkel_current;
}
