using UnityEngine;

[CreateAssetMenu(menuName = "WinLoss Sprites")]
public class WinLossColors : ScriptableObject
{
    public Sprite winColor { get; private set; }
    public Sprite lossColor { get; private set; }
}
