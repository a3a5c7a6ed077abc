using UnityEngine;

public static class MainUiScene
{
    public static void Build() { }
}
