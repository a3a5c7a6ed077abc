/*
 * Scriptable asset holding two inspector-set sprites, one for a win and one for a loss.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "WinLoss Sprites")]
public class WinLossColors : ScriptableObject
{
    [field: SerializeField] public Sprite winColor { get; private set; }
    [field: SerializeField] public Sprite lossColor { get; private set; }
}
