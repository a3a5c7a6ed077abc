using UnityEngine;

public static class ShopScene
{
    public static void Build() { }
}
