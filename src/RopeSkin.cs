/*
 * A serializable bundle of rope look settings: material and main texture, tiling, tint, width
 * curve and multiplier, texture mode, and an optional scrolling offset. It only stores values and
 * holds no behavior.
 */
using UnityEngine;

[System.Serializable]
public class RopeSkin
{
    [SerializeField]
    public string name = "NewRopeSkin";

    [SerializeField]
    public LineRendererTextureMode lineRenderertextureMode = LineRendererTextureMode.Stretch;


    [SerializeField]
    public bool isAnimated;
    [SerializeField]
    public float offsetSpeed;


    [SerializeField]
    public Vector2 offsetDirection = new Vector2(0, 0);

    [SerializeField]
    public Material ropeMaterial;
    [SerializeField]
    public Texture2D materialMainTexture;

    [SerializeField]
    public Vector2 mat_tiling = new Vector2(1, 1);

    [SerializeField]
    public Color tint = new Color(1, 1, 1, 1);

    [SerializeField]
    public float RopeWidthMultiplier = 1;

    [SerializeField]
    public AnimationCurve RopeWidth = new AnimationCurve();

    /// <summary>
    /// A nested enum of its own, separate from Unity's LineTextureMode, so any use must map it
    /// across.
    /// </summary>
    public enum LineRendererTextureMode
    {
        Tile,
        Stretch
    }
}
