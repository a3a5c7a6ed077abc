/*
 * Builds a level from patterns. For each of five difficulty tiers it draws as many random patterns
 * as patternTypesCount asks for, then shuffles them all. It places the patterns end to end along
 * Z, starting at PatternManager's first grip position. OnLevelDesigned fires after placement, and
 * LastPatternPosition then points just past the final pattern.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level : MonoBehaviour
{
    private const int PATTERNS_TIERS_COUNT = 5;
    public int id;
    public int patternCount;
    public int[] patternTypesCount = new int[PATTERNS_TIERS_COUNT];
    private PatternManager patternManager;
    private List<Transform> rawPatterns = new List<Transform>();
    private List<Transform> sortedPatterns = new List<Transform>();
    public Vector3 LastPatternPosition { get; private set; }

    public event System.Action<Level> OnLevelDesigned;

    public void Init(Transform parent)
    {
        patternManager = PatternManager.Instance;

        FillLevelWithPatterns(0, patternManager.patterns.veryEasy);
        FillLevelWithPatterns(1, patternManager.patterns.easy);
        FillLevelWithPatterns(2, patternManager.patterns.medium);
        FillLevelWithPatterns(3, patternManager.patterns.mediumHard);
        FillLevelWithPatterns(4, patternManager.patterns.hard);
        
        // Each pass moves one randomly chosen remaining entry to sortedPatterns, which gives a
        // uniform random order. The loop counter only sets how many passes run.
        for (int i = rawPatterns.Count - 1; i >= 0; i--)
        {
            int randomIndex = Random.Range(0, rawPatterns.Count);
            sortedPatterns.Add(rawPatterns[randomIndex]);
            rawPatterns.RemoveAt(randomIndex);
        }

        LastPatternPosition = patternManager.firstGripPosition;

        for (int i = 0; i < sortedPatterns.Count; i++)
        {
            Transform pattern = Instantiate(sortedPatterns[i], parent);
            pattern.position = LastPatternPosition;
            // Patterns are spaced by a fixed length. For example, with a length of 30 and a start
            // of (0,0,10), the third pattern sits at z = 70.
            LastPatternPosition += Vector3.forward * patternManager.patternLengthZ;
        }

        OnLevelDesigned?.Invoke(this);
    }

    private void FillLevelWithPatterns(int patternTypeIndex, Transform patternContainer)
    {
        // The tier count is counted down to zero, so Init uses up patternTypesCount, and a second
        // call adds no patterns.
        while (patternTypesCount[patternTypeIndex] > 0)
        {
            rawPatterns.Add(patternManager.GetRandomPatternInChildren(patternContainer));
            patternTypesCount[patternTypeIndex]--;
        }
    }
}
