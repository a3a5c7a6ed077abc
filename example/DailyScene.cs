using UnityEngine;

public static class DailyScene
{
    public static void Build() { }
}
