using UnityEngine;

public static class ServicesScene
{
    public static void Build() { }
}
