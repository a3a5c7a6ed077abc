/*
 * On Awake, picks one of the serialized visual variants at random and shows only that one. When
 * the player or an AI enters the trigger, it bounces them along the obstacle's up axis, away from
 * whichever side they are on, and fires the "Bump" animation. ChangeMaterial recolours the chosen
 * variant's renderer.
 */
using System;
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> visualObstacles = new List<GameObject>();
    private GameObject currentObstacle;
    private MeshRenderer currentMesh;

    private Animator animator;

    void Awake()
    {
        // All variants are hidden first so that only the picked one remains visible.
        foreach (GameObject visualObstacle in visualObstacles)
        {
            visualObstacle.SetActive(false);
        }

        animator = GetComponent<Animator>();

        // The integer Random.Range excludes its upper bound, giving an index from 0 to Count-1.
        // The list therefore needs at least one entry.
        currentObstacle = visualObstacles[UnityEngine.Random.Range(0, visualObstacles.Count)];
        currentMesh = currentObstacle.GetComponent<MeshRenderer>();

        currentObstacle.SetActive(true);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "CollideGripAndCoin")
            return;

        AI ai = other.GetComponent<AI>();
        MainCharacter player = other.GetComponent<MainCharacter>();

        // The player is tested first, so a collider carrying both components is handled as the
        // player. The AI branch also requires collideWithObstacles and plays no sound.
        if (player && player.CanTrigger && !player.IsInvincible)
        {
            SC_SoundManager.PlaySoundEffect("bounce", 1f);

            // The sign of the dot product tells the side. A positive value means the body is above
            // the up plane and is pushed along +up; zero or negative pushes along -up.
            if (Vector3.Dot((player.transform.position - transform.position).normalized, transform.up) > 0)
            {
                player.SetModeBounce(transform.up);
            }
            else
            {
                player.SetModeBounce(-transform.up);
            }

            animator.SetTrigger("Bump");
        }
        else if (ai && ai.CanTrigger && !ai.IsInvincible && ai.collideWithObstacles)
        {
            if (Vector3.Dot((ai.transform.position - transform.position).normalized, transform.up) > 0)
            {
                ai.SetModeBounce(transform.up);
            }
            else
            {
                ai.SetModeBounce(-transform.up);
            }

            animator.SetTrigger("Bump");
        }
    }

    public void ChangeMaterial(Material mat) 
    { 
        // Assigning sharedMaterial sets the renderer's material reference without creating a
        // per-renderer material instance.
        currentMesh.sharedMaterial = mat;
    }
}
