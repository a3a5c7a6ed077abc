// The scenes that Loader.cs loads, built in code as a Unity scene file would hold them.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene(0, LoaderScene.Build);
        EngineHost.RegisterScene(1, () => { WorldScene.Build(); MainUiScene.Build(); });
        EngineHost.RegisterScene(2, ShopScene.Build);
        EngineHost.RegisterScene(3, DailyScene.Build);
        EngineHost.RegisterScene(4, ServicesScene.Build);
    }
}
