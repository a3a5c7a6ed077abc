using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coin prefabs that LevelManager places on coin waypoints.
/// </summary>
[CreateAssetMenu]
public class CoinPatterns : ScriptableObject
{
    public List<MovingCoins> patterns;
}
