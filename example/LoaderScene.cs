// Scene 0: the Loader scene.
using UnityEngine;

public static class LoaderScene
{
    /// <summary>
    /// These are built once, when the class is first used, and shared: WorldScene hands these same
    /// two materials to GameManager and the obstacles.
    /// </summary>
    public static readonly Material obstacleOpaque = Kit.Mat("ObstacleOpaque", Color.white);
    public static readonly Material obstacleTransparent = Kit.Mat("ObstacleTransparent", Color.white);

    public static void Build()
    {
        Kit.Add<Loader>("Loader");
        Kit.Add<SC_SaveManager>("SaveManager");
        var ab = Kit.Add<SC_AbTestingManager>("AbTestingManager");
        Kit.Set(ab, "textAsset_Ab_testing", Kit.Data("AbTesting.csv"));
        ab.mats = new[] { obstacleOpaque, obstacleTransparent };
        Kit.Add<MarReceive>("MarReceive");
        Kit.Add<SdkSystem>("SdkSystem");
    }
}
