/*
 * Registers every grip in a static list and uses its trigger collider to track which racers are in
 * range. AI racers are told through UpdateInRangeGrips, while the player's range is kept in the
 * static MainCharacter.inRangeGrips list. ToggleVisual swaps the second material slot of each
 * renderer between the disabled, enabled and activated materials, and CheckGreen reads that slot
 * back. ResetGrips rebuilds the player's list from each grip's distance to the player, so Awake
 * and OnDestroy keep the static list matched to the grips that exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grip script for sections.
/// </summary>
public class Grip : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Entries are added in Awake and removed in OnDestroy. ResetGrips iterates this list.
    /// </summary>
    public static List<Grip> list = new List<Grip>();

    [SerializeField]
    private GripSettings settings;

    private MainCharacter player;
    public MeshRenderer[] main_mesh_renderers;
    public Animator ac_grip;
    #endregion Fields

    #region Methods

    private void Awake()
    {
        //Add self to a list of grips so other scripts know this exists on scene
        list.Add(this);
    }

    private void Start()
    {
        player = MainCharacter.Instance;

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "CollideGripAndCoin")
            return;

        var ai = other.GetComponent<AI>();

        // Any tagged collider without an AI component is treated as the player, as long as a
        // player reference was found in Start.
        if (ai)
        {
            Enable(ai);
        }

        else if (player)
        {
            Enable();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag != "CollideGripAndCoin")
            return;

        var ai = other.GetComponent<AI>();

        if (ai)
        {
            Disable(ai);
        }

        else if (player)
        {
            Disable();
        }
    }

    public void Enable(AI someAI = null)
    {
        if (someAI)
        {
            someAI.UpdateInRangeGrips(this, true);
        }

        else if (!MainCharacter.inRangeGrips.Contains(this))
        {
            MainCharacter.inRangeGrips.Add(this);
        }
    }

    public void Disable(AI someAI = null)
    {
        if (someAI)
        {
            someAI.UpdateInRangeGrips(this, false);
        }

        else if (MainCharacter.inRangeGrips.Contains(this))
        {
            MainCharacter.inRangeGrips.Remove(this);
        }
    }

    public void ToggleVisual(bool enabled = false, bool activated = false)
    {
        // activated takes priority over enabled. Unlike the other two branches, the activated
        // branch plays no animation.
        if (activated)
        {
            for (int i = 0; i < main_mesh_renderers.Length; i++)
            {
                // Every renderer needs at least two material slots. The array is copied, edited
                // and assigned back because editing the returned array alone does not change the
                // renderer.
                var mats = main_mesh_renderers[i].sharedMaterials;
                mats[1] = settings.activatedMat;
                main_mesh_renderers[i].sharedMaterials = mats;
            }
        }
        else if (enabled)
        {
            for (int i = 0; i < main_mesh_renderers.Length; i++)
            {
                var mats = main_mesh_renderers[i].sharedMaterials;
                mats[1] = settings.enabledMat;
                main_mesh_renderers[i].sharedMaterials = mats;
            }
            ac_grip.Play("open_grip");
        }
        else
        {
            for (int i = 0; i < main_mesh_renderers.Length; i++)
            {
                var mats = main_mesh_renderers[i].sharedMaterials;
                mats[1] = settings.disabledMat;
                main_mesh_renderers[i].sharedMaterials = mats;
            }

            ac_grip.Play("close_grip");
        }
    }

    public bool CheckGreen()
    {
        // True only while the first renderer's slot 1 holds the enabled material, which is the
        // state after ToggleVisual(true) with activated false.
        return main_mesh_renderers[0].sharedMaterials[1] == settings.enabledMat;
    }

    public static void ResetGrips(bool playerOnly = false)
    {
        // A new list replaces the old one, so code that kept a reference to the previous list no
        // longer sees changes.
        MainCharacter.inRangeGrips = new List<Grip>();

        if (!playerOnly)
        {
            AI.ResetInRangeGrips();
        }

        foreach (Grip grip in list)
        {
            // Compares the raw SphereCollider radius with the world distance to the player. For
            // example, radius 5 and distance 4 turn the grip on and open it.
            if (Vector3.Distance(grip.transform.position, MainCharacter.Instance.transform.position) <= grip.GetComponent<SphereCollider>().radius)
            {
                grip.Enable();
                grip.ToggleVisual(true);
            }
            else
            {
                grip.Disable();
                grip.ToggleVisual(false);
            }
        }
    }

    private void OnDestroy()
    {
        list.Remove(this);
    }

    #endregion Methods
}
