/*
 * Applies rope skins from a scriptable list to line renderers and scrolls the player's rope
 * texture. Awake takes the Rope object's LineRenderer as the player's rope. Start gives the first
 * child LineRenderer of each AI skin index 4. SetRopeSkin by name finds an index and forwards to
 * the renderer overload, which swaps material and width. It then either turns on scrolling, for
 * the player rope only, or sets a fixed texture mode. While IsAnimated is set, Update advances the
 * offset.
 */
using UnityEngine;

public class RopeManager : MonoBehaviour
{
    public static RopeManager Instance;

    LineRenderer ropeLineRenderer;

    [SerializeField]
    public RopeScriptableObject RopeScriptableObjectManager;
    float offsetX;
    float offsetY;
    bool IsAnimated;
    float currentRopeSpeedOffset, currentOffsetDirectionX, currentOffsetDirectionY;
    /// <summary>
    /// One entry per AI found at Start, in the order FindObjectsOfType returns them.
    /// </summary>
    LineRenderer[] ai_line_renderers;
    [SerializeField]
    public GameObject Rope;
    private void Awake()
    {
        Instance = this;
        ropeLineRenderer = Rope.GetComponent<LineRenderer>();

    }
    private void Start()
    {
        AI[] ais = FindObjectsOfType<AI>();
        ai_line_renderers = new LineRenderer[ais.Length];
        for (int i = 0; i < ais.Length; i++)
        {
            ai_line_renderers[i] = ais[i].GetComponentInChildren<LineRenderer>();
        }
        SetAiRandomLineRenderers();
    }

    private void Update()
    {
        if (IsAnimated)
        {

            RopeOffsetAnimation();
        }
    }

    private void SetAiRandomLineRenderers()
    {
        for (int i =0; i < ai_line_renderers.Length;i++)
        {
            // Index 4 requires RopeSkinList to hold at least five entries.
            SetRopeSkin(ai_line_renderers[i], 4);
        }
        
    }


    private void RopeOffsetAnimation()
    {

        offsetX += Time.deltaTime * currentOffsetDirectionX * currentRopeSpeedOffset;
        offsetY += Time.deltaTime * currentOffsetDirectionY * currentRopeSpeedOffset;

        // Subtracting offsetX from itself sets it to zero, so 1.02 restarts at 0 instead of
        // carrying the 0.02 over.
        if (offsetX >= 1)
            offsetX -= offsetX;

        if (offsetY >= 1)
            offsetY -= offsetY;
        // Reading material gives this renderer its own material instance, so the scroll does not
        // change the skin asset.
        ropeLineRenderer.material.SetTextureOffset("_MainTex", new Vector2(offsetX, offsetY));
    }

    void ResetRopeSkinMaterialProperties(Material RopeSkinMaterial)
    {
        RopeSkinMaterial.SetColor("_Color", Color.white);
        RopeSkinMaterial.SetTexture("_MainTex", null);
    }

    public void SetRopeSkin(string _s_unique_name)
    {
        int index=-1;
      // Matches on the skin's name; if nothing matches, the rope keeps its current skin.
      for (int i =0; i < RopeScriptableObjectManager.RopeSkinList.Count;i++)
        {
            if (RopeScriptableObjectManager.RopeSkinList[i].name == _s_unique_name)
            {
                index = i;
                break;
            }
        }
        if (index < 0)
            return;
        SetRopeSkin(ropeLineRenderer,index);
        
    }

    public void SetRopeSkin(LineRenderer _rope_line_renderer,int _i_ropeSkinIndex)
    {
        RopeSkin mRopeSkin = RopeScriptableObjectManager.RopeSkinList[_i_ropeSkinIndex];

       

        // Clears the tint and texture on the skin's material asset before it is assigned; the
        // skin's own texture and tint are applied below through the renderer's material.
        ResetRopeSkinMaterialProperties(mRopeSkin.ropeMaterial);
        // The copy that the previous skin got through the material getter below is released.
        Destroy(_rope_line_renderer.material);
        _rope_line_renderer.material = mRopeSkin.ropeMaterial;
        _rope_line_renderer.widthCurve = mRopeSkin.RopeWidth;
        _rope_line_renderer.widthMultiplier = mRopeSkin.RopeWidthMultiplier;
        _rope_line_renderer.material.SetTexture("_MainTex", mRopeSkin.materialMainTexture);
        _rope_line_renderer.material.SetColor("_Color", mRopeSkin.tint);
        _rope_line_renderer.material.mainTextureScale = mRopeSkin.mat_tiling;



        if (mRopeSkin.isAnimated)
        {

            Debug.Log("RopeAnimated");
            // Scrolling uses tiled mode, and the skin's texture mode setting is not read on this
            // branch.
            _rope_line_renderer.textureMode = LineTextureMode.Tile;
            // Only the player's rope scrolls, so a rival's skin leaves the scroll state alone.
            if (_rope_line_renderer == ropeLineRenderer)
            {
                IsAnimated = true;

                currentRopeSpeedOffset = mRopeSkin.offsetSpeed;
                currentOffsetDirectionX = mRopeSkin.offsetDirection.x;
                currentOffsetDirectionY = mRopeSkin.offsetDirection.y;
            }

        }
        else
        {
            if (_rope_line_renderer == ropeLineRenderer)
                IsAnimated = false;

            // If the skin names neither Stretch nor Tile, the renderer keeps its previous texture
            // mode.
            if (mRopeSkin.lineRenderertextureMode == RopeSkin.LineRendererTextureMode.Stretch)
            {


                _rope_line_renderer.textureMode = LineTextureMode.Stretch;
            }
            if (mRopeSkin.lineRenderertextureMode == RopeSkin.LineRendererTextureMode.Tile)
            {
                _rope_line_renderer.textureMode = LineTextureMode.Tile;

            }
        }
    }

    public void ShowRopeInShop(bool _b)
    {
        if (ropeLineRenderer == null)
            return;

        // True places the two points at fixed world positions for the shop view; false collapses
        // both to the origin, leaving a zero-length line.
        if (_b)
        {
            ropeLineRenderer.SetPosition(0, new Vector3(-2.5f, 16.6f, -112.6612f));
            ropeLineRenderer.SetPosition(1, new Vector3(-2.5f, 28f, -112.6612f));
        }
        else
        {
            ropeLineRenderer.SetPosition(0, Vector3.zero);
            ropeLineRenderer.SetPosition(1, Vector3.zero);
        }

    }


}
