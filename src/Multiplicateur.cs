/*
 * Serializable record of a multiplier letter, number and Luck value.
 */
using UnityEngine;

[System.Serializable]
public class Multiplicateur
{
    public string MultiplyLetter;
    public int MultiplyNumber;
    public float Luck;
}
