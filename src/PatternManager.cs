using UnityEngine;

public class PatternManager : MonoBehaviour
{
    public static PatternManager Instance { get; private set; }

    public Patterns patterns;
    public Vector3 firstGripPosition;
    public float patternLengthZ;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Each child of a tier container is one pattern prefab of that tier.
    /// </summary>
    public Transform GetRandomPatternInChildren(Transform patternContainer)
    {
        return patternContainer.GetChild(Random.Range(0, patternContainer.childCount));
    }
}
