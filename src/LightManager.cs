/*
 * Hides 2D lights and player or GM token sprites that the local player cannot see. Two coroutines
 * share the allLights and allTokens lists: one rebuilds them from tagged scene objects every
 * lightUpdateInterval, and the other runs a line-of-sight pass every checkInterval. Each pass
 * enables an object only when it lies within maxDetectionDistance of player and a raycast toward
 * it hits nothing on wallLayerMask. The visibility loop starts at once, but the first rebuild
 * comes only after one lightUpdateInterval, so early passes use whatever the lists already hold.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class LightManager : NetworkBehaviour
{

    public float checkInterval = 0.1f; // How often we recheck FOV (0.1 seconds)

    /// <summary>
    /// Seconds between rescans; an object tagged or spawned in between is neither shown nor hidden
    /// until the next rescan.
    /// </summary>
    public float lightUpdateInterval = 1.0f;


    [SyncVar] public NetworkIdentity owner;
    public GameObject player;
    public LayerMask wallLayerMask;
    /// <summary>
    /// Anything farther than this is disabled without a raycast; with 20, a light 25 units away
    /// stays off.
    /// </summary>
    public float maxDetectionDistance = 20f;

    public List<Light2D> allLights;
    public List<SpriteRenderer> allTokens;

    // Start is called before the first frame update
    void Start()
    {
        // With no owner assigned, no coroutines start and nothing is ever toggled.
        if (owner == null)
        {
            return;
        }

        if (isLocalPlayer)
        {
            player = this.gameObject;
            StartCoroutine(UpdateLightSourcesCoroutine()); 
            StartCoroutine(CheckVisibilityCoroutine());
        }


    }
    
    
    

    public void TurnOnDynamicLight()
    {
        Debug.Log("dynamic light is on!");
        player = this.gameObject;
        // Stopping every coroutine on this component first keeps repeated calls from running
        // duplicate loops; unlike Start, no owner or local-player check is made.
        StopAllCoroutines();
        StartCoroutine(UpdateLightSourcesCoroutine());
        StartCoroutine(CheckVisibilityCoroutine());
    }


    /// <summary>
    /// Runs one visibility pass now against the current lists, without rescanning the scene.
    /// </summary>
    public void UpdateLight()
    {
        Debug.Log("calles UpdateLight");
        CheckVisibilityForLightsInRange();
    }

    IEnumerator UpdateLightSourcesCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(lightUpdateInterval);
            UpdateLightSources();
        }
    }

    IEnumerator CheckVisibilityCoroutine()
    {
        while (true)
        {
            CheckVisibilityForLightsInRange();

            yield return new WaitForSeconds(checkInterval);
        }
    }

    void UpdateLightSources()
    {
        allLights = GameObject.FindGameObjectsWithTag("Light")
            .Select(g => g.GetComponent<Light2D>()).ToList();

        List<SpriteRenderer> tempPlayerRenders = GameObject.FindGameObjectsWithTag("Player")
            .Select(g => g.GetComponent<SpriteRenderer>())
            .Where(sr => sr != null)
            .ToList();

        List<SpriteRenderer> tempGMRenders = GameObject.FindGameObjectsWithTag("GM")
            .Select(g => g.GetComponent<SpriteRenderer>())
            .Where(sr => sr != null)
            .ToList();

        // Player-tagged renderers come first, then GM-tagged ones; the list is replaced, not
        // merged.
        this.allTokens = tempPlayerRenders.Concat(tempGMRenders).ToList();
    }


    void CheckVisibilityForLightsInRange()
    {
        // Process lights
        foreach (Light2D light in this.allLights)
        {
            float distance = Vector3.Distance(player.transform.position, light.transform.position);

            // Only process if within max detection range
            if (distance <= this.maxDetectionDistance)
            {
                // Ray length equals the distance, so walls behind the light are ignored; e.g.
                // player at (0,0), light at (3,4): distance 5, direction (0.6,0.8).
                Vector2 direction = (light.transform.position - player.transform.position).normalized;

                RaycastHit2D blockCheck = Physics2D.Raycast(player.transform.position,
                    direction,
                    distance,
                    wallLayerMask);

                // Update visibility cache
                if (blockCheck.collider != null)
                {
                    // Wall is blocking the path
                    light.enabled = false;
                }
                else
                {
                    // Path is clear
                    light.enabled = true;
                }
            }
            else
            {
                // Outside max range - always invisible
                light.enabled = false;
            }
        }

        foreach (SpriteRenderer renderer in this.allTokens)
        {
            float distance = Vector3.Distance(player.transform.position, renderer.transform.position);

            if (distance <= this.maxDetectionDistance)
            {
                Vector2 direction = (renderer.transform.position - player.transform.position).normalized;

                RaycastHit2D blockCheck = Physics2D.Raycast(player.transform.position, direction, distance,
                    wallLayerMask);

                if (blockCheck.collider != null)
                {
                    // Wall is blocking the path
                    renderer.enabled = false;
                }
                else
                {
                    // Path is clear
                    renderer.enabled = true;
                }
            }
            else
            {
                renderer.enabled = false;
            }
        }
    }

}
