/*
 * Pools the StarParticle children of the Stars child and runs a Spawn coroutine that lights random
 * free stars at random intervals. Stars move between particles (free) and particlesInUse. Spawn
 * takes stars from the free list, and each star gives itself back through Free when its fade ends.
 * Because FadeOnce puts stars under sector rectangles, StartUIParticles and StopUIParticles first
 * parent every star back under Stars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIParticles : MonoBehaviour {
    /// <summary>
    /// The first Awake sets this and later ones leave it alone; stars reach the pool through it.
    /// </summary>
    public static UIParticles instance;

    private List<App.StarParticle> particles = new List<App.StarParticle>();
    private List<App.StarParticle> particlesInUse = new List<App.StarParticle>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void StartUIParticles()
    {
        Transform particleParent = transform.Find("Stars");

        foreach (var particle in particles)
            particle.GetComponent<RectTransform>().SetParent(particleParent);

        foreach (var particle in particlesInUse)
            particle.GetComponent<RectTransform>().SetParent(particleParent);

        // As in StopUIParticles, a star still fading would call Free after the pool is rebuilt.
        foreach (var particle in particlesInUse)
            particle.StopFade();

        particles.Clear();
        particlesInUse.Clear();

        StopCoroutine("Spawn");
        // The free list is rebuilt from Stars' children. A child without a StarParticle would put
        // null into it.
        for (int i = 0; i < particleParent.childCount; i++)
            particles.Add(particleParent.GetChild(i).GetComponent<App.StarParticle>());

        StartCoroutine("Spawn");
    }

    public void StopUIParticles()
    {
        Transform particleParent = transform.Find("Stars");

        foreach (var particle in particles)
            particle.GetComponent<RectTransform>().SetParent(particleParent);

        foreach (var particle in particlesInUse)
            particle.GetComponent<RectTransform>().SetParent(particleParent);

        foreach (var particle in particlesInUse)
            particle.StopFade();

        particles.Clear();
        particlesInUse.Clear();

        StopCoroutine("Spawn");
    }

    private IEnumerator Spawn()
    {
        // The integer range excludes 8, so each round lights 1 to 7 stars.
        int particlesToSpawn = Random.Range(1, 8);
        for (int i = 0; i < particlesToSpawn; i++)
        {
            // With the pool empty, an iteration passes without waiting, so the round ends early.
            if (particles.Count > 0)
            {
                int position = Random.Range(0, particles.Count);

                App.StarParticle freeParticle = particles[position];

                particles.RemoveAt(position);

                particlesInUse.Add(freeParticle);

                freeParticle.FadeOnce();

                yield return new WaitForSeconds(Random.Range(0.5f, 3f));
            }
        }

        yield return new WaitForSeconds(Random.Range(0.5f, 3f));

        // Spawn starts itself again by name instead of looping, so StopCoroutine("Spawn") ends the
        // cycle.
        StartCoroutine("Spawn");
    }

    public void Free(App.StarParticle freeParticle)
    {
        foreach (App.StarParticle p in particlesInUse)
        {
            // This matches by id, not by reference. The break is needed because the list was
            // changed during foreach. If no star matches, for example after the lists were
            // cleared, nothing happens.
            if (p.id == freeParticle.id)
            {
                particles.Add(p);
                particlesInUse.Remove(p);
                break;
            }
        }
    }
}
