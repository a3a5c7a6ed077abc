/*
 * Asset that holds the rope skin list and can be created from the editor's asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RopeSkinManager", menuName = "RopeSkinManager", order = 1)]
public class RopeScriptableObject : ScriptableObject
{
    public List<RopeSkin> RopeSkinList = new List<RopeSkin>();
}
