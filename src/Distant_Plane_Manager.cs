/*
 * Every game hour, checks whether a random wait in game hours has passed since the plane was last
 * hidden; if so, it places the plane on a 2000-unit circle around the Atmosphere instance, facing
 * the centre, and shows it. Update then moves the plane forward each frame until it is more than
 * 2200 units away horizontally, hides it and starts a new wait.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Utilities;
using System;

public class Distant_Plane_Manager : MonoBehaviour {
    [SerializeField] private Transform _distantPlane;
    private DateTime _lastFlightTime;
    /// <summary>
    /// Starts at 100, but the Activate(false) call in Start replaces it with 12 to 47 hours before
    /// the first poll.
    /// </summary>
    private int flightInterval = 100;
    private float _speed = 0.5f;
    private bool _activated;

    void Start() {
        Activate(false);

        InvokeRepeating("Poll_FlightPath", 10f, GameTime.OneGameHour); // poll flight interval
    }

    // Update is called once per frame
    void Update() {
        if (_activated) {
            _distantPlane.transform.position += _distantPlane.transform.forward * _speed;

            Vector3 pos = Atmosphere.Instance.transform.position;
            pos.y = _distantPlane.transform.position.y;
            // Only horizontal distance counts, since pos takes the plane's height; starting 2000
            // away, the plane hides only after crossing past the centre.
            if (Vector3.Distance(_distantPlane.transform.position, pos) > 2200f) {
                Activate(false);
            }
        }
    }

    // checks how long since the last plane
    // if it is time, spawn plane
    private void Poll_FlightPath() {
        if (_activated) { return; }

        float hoursSinceLastFlight = GameTime.GetHoursSince(_lastFlightTime);
        if (hoursSinceLastFlight > flightInterval) {
            SetNewFlightPath();
            Activate(true);
        }
    }

    // shows or hides plane
    private void Activate(bool activate) {
        _activated = activate;
        _distantPlane.gameObject.SetActive(activate);

        if (!activate) {
            _lastFlightTime = GameTime.Now;
            flightInterval = UnityEngine.Random.Range(12, 48);
        }
    }

    private void SetNewFlightPath() {
        Vector3 pos = Atmosphere.Instance.transform.position;
        _distantPlane.transform.position = RandomCircle(pos, 2000.0f);
        Vector3 direction = pos - _distantPlane.transform.position;
        direction.y = 0;
        _distantPlane.transform.rotation = Quaternion.LookRotation(direction);
    }

    private Vector3 RandomCircle(Vector3 center, float radius) {
        float ang = UnityEngine.Random.value * 360f;
        Vector3 pos;
        pos.x = center.x + radius * Mathf.Sin(ang * Mathf.Deg2Rad);
        pos.z = center.z + radius * Mathf.Cos(ang * Mathf.Deg2Rad);
        // Fixed flight altitude; only x and z follow the circle.
        pos.y = 950f;
        return pos;
    }
}
