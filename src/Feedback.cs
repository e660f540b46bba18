/*
 * Spawns a particle prefab and a sound together at a position. Play creates the particles only if
 * they pass the screen culling test, puts an AudioSource on that instance or on a new empty
 * object, and schedules destruction once the longer of the two ends. Every spawned object joins
 * the static InstantiatedFeedbacks list, which ClearInstantiatedFeedbacks destroys and empties.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Stores a particle system and a sound.
/// </summary>
public class Feedback : ScriptableObject
{
    public static List<GameObject> InstantiatedFeedbacks;

    public GameObject particles;
    public SoundEffect soundEffect;
    [Range(0, 1)]
    public int soundChannel;
    public float cullingTestRadius = 4;

    public static void ClearInstantiatedFeedbacks()
    {
        foreach (GameObject obj in InstantiatedFeedbacks)
        {
            Destroy(obj);
        }
        InstantiatedFeedbacks.Clear();
    }

    /// <summary>
    /// Play the feedback.
    /// </summary>
    public ParticleSystem Play(Vector3 position, Transform parent = null, bool autoDestroy = true)
    {
        GameObject obj = null;

        // Play the particle system.
        ParticleSystem particleSystem = null;
        float feedbackDuration = 0;
        float particlesDuration = 0;


        if (particles)
        {
            // A negative radius disables culling.
            if (cullingTestRadius < 0 || 
                GameManager.Instance.IsSphereOnScreen(position, cullingTestRadius)
                )
            {
                obj = Instantiate(particles, position, particles.transform.rotation) as GameObject;
                obj.name = "fb_" + obj.name;
                particleSystem = obj.GetComponent<ParticleSystem>();

                obj.transform.position = position;
                obj.transform.parent = parent;
                obj.transform.localScale = particles.transform.localScale;

                // Example: a duration of 1 and a start lifetime of 0.5 give 1.5 seconds.
                particlesDuration = particleSystem.duration + particleSystem.startLifetime;
            }
        }

        // Play the sound.
        if (soundEffect && !soundEffect.CullTest(position, (short)soundChannel))
        {
            // Culled or absent particles leave the sound without a host object.
            if (!obj)
            {
                obj = new GameObject("fb_" + name);

                obj.transform.position = position;
                obj.transform.parent = parent;
            }

            AudioSource audioSrc = obj.AddComponent<AudioSource>();
            soundEffect.Setup(audioSrc, (short)soundChannel, false);

            audioSrc.priority += AudioManager.MinimumAudioPriority;

            // A 2 second clip at pitch 0.5 lasts 4 seconds; Abs covers negative pitch.
            feedbackDuration = audioSrc.clip.length * 1f / Mathf.Abs(audioSrc.pitch);
        }

        if (obj)
        {
            // Added even when autoDestroy is false, so ClearInstantiatedFeedbacks still reaches
            // it.
            InstantiatedFeedbacks.Add(obj);

            if (autoDestroy)
            {
                Destroy(obj, Mathf.Max(feedbackDuration, particlesDuration) + 0.1f);
            }

            // Null when only the sound spawned.
            return particleSystem;
        }
        else
        {
            return null;
        }
    }
}
