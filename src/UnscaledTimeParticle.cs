/*
 * Keeps a particle system running while game time is almost stopped.
 */
using UnityEngine;

public class UnscaledTimeParticle : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _particleSystem;

    void Update()
    {
        if (Time.timeScale < 0.01f)
        {
            // Steps the system, with its children, by unscaled time without restarting it;
            // Simulate leaves it paused, so Play resumes it once time runs again.
            _particleSystem.Simulate(Time.unscaledDeltaTime, true, false);
        }
        else if (_particleSystem.isPaused)
        {
            _particleSystem.Play(true);
        }
    }
}
