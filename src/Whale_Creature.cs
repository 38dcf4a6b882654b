/*
 * Adds whale behaviour on top of the Piscus creature. While circling a target it wanders along a
 * radius and now and then dives or rolls over. It also sprays from its airhole on a random timer
 * and makes sounds when near the target. Each movement update drives the spray, sound and particle
 * timers. Dive and roll-over requests arrive as animation ids, and each starts both its clip and a
 * delayed tail force.
 */
using UnityEngine;

public class Whale_Creature : Piscus_Creature {
    /// <summary>
    /// Spray timer and its random wait. Both start at 60 and Attempt_Spray needs strictly greater,
    /// so the first spray waits until CheckWaterSpit has advanced the timer.
    /// </summary>
    float _lastSpitTime = 60f;
    float _nextSpitTime = 60f;
    float _nextWhaleNoise = 60f;

    // Associated animation Ids
    const byte ANIMATION_DIVE = 2;
    const byte ANIMATION_ROLLOVER = 3;

    [SerializeField]
    Animation _anim;
    [SerializeField]
    Transform _airhole = null;
    [SerializeField]
    ParticleSystem _tailWaterSpray = null;
    [SerializeField]
    ParticleSystem _spitParticle;
    [SerializeField]
    Whale_TailForce _whaleTailForce;

    /// <summary>
    /// Seconds since the last sound, compared against _nextWhaleNoise, which starts at 60.
    /// </summary>
    float _lastWhaleNoise;
    float _curCirclingTime;
    /// <summary>
    /// Circling time limit; zero or less disables the switch to Flee.
    /// </summary>
    float _circlingTime;

    protected override void Initialize() {
        if (_anim != null) {
            _anim.wrapMode = WrapMode.Loop;
            // Dive and RollOver play once on layer 1, so while they run they override the looping
            // Swim clip on the base layer.
            _anim["Dive"].wrapMode = WrapMode.Default;
            _anim["RollOver"].wrapMode = WrapMode.Default;
            _anim["RollOver"].speed = 0.3f;
            _anim["Dive"].layer = 1;
            _anim["RollOver"].layer = 1;
        }
        base.Initialize();
    }

    protected override void UPDATE_MOVEMENT(bool avoidance = true) {
        base.UPDATE_MOVEMENT(avoidance);
        if ((PiscusBehaviour)CurrentState == PiscusBehaviour.CircleTarget) {
            Attempt_Spray();
        }
        AttemptWhaleSound();
        CheckWaterSpray();
        CheckWaterSpit();
        if (_anim != null) {
            // Playback speed follows movement: CurrentSpeed 2 gives 0.5, anything from 4 up plays
            // at 1, and anything below 0.8 stays at 0.2.
            _anim["Swim"].speed = Mathf.Clamp(CurrentSpeed / 4f, 0.2f, 1f);
            _anim.CrossFade("Swim", 2f);
        }
    }

    protected override System.Collections.IEnumerator CircleTarget_EnterState() {
        if (CurrentTarget == null) {
            CurrentState = PiscusBehaviour.Explore;
            yield break;
        }
        // Takes an evasion point from the target's position at the whale's own height, then clamps
        // it into MaxCircleRadius around the target in the horizontal plane.
        Vector3 evade = Avoid(new Vector3(CurrentTarget.transform.position.x, transform.position.y, CurrentTarget.transform.position.z), 100f);
        Vector2 clamped = ClampPositionToCircle(new Vector2(CurrentTarget.transform.position.x, CurrentTarget.transform.position.z), MaxCircleRadius, new Vector2(evade.x, evade.z));
        Vector3 dir = new Vector3(clamped.x, transform.position.y, clamped.y) - transform.position;
        // The first waypoint is only 6 units toward that point, and the circling timer restarts
        // for this visit.
        MovementPosition = transform.position + (dir.normalized * 6f);
        MovementPosition = ClampToBounds(MovementPosition);
        _curCirclingTime = 0f;
        CurrentSpeed = MinSpeed;
    }

    protected override void CircleTarget_FixedUpdate() {
        if (CurrentTarget == null) {
            ReplicatedChangeState(PiscusBehaviour.Explore, CurrentTarget, false);
            return;
        }
        CurrentSpeed = MinSpeed;
        _curCirclingTime += Prinelix.FixedTime.TimeStep(this);
        if ((_circlingTime > 0f) && (_curCirclingTime > _circlingTime)) {
            _curCirclingTime = 0f;
            ReplicatedChangeState(PiscusBehaviour.Flee, CurrentTarget, false);
            return;
        }
        // A new waypoint is picked only once the current one is within 4 units.
        if ((transform.position - MovementPosition).magnitude < 4f) {
            // The airhole's y is read as height above the water at y = 0; diving and rolling over
            // both need it above the surface.
            float distToWater = _airhole.transform.position.y;
            // Dive is tried first at 5%, then roll-over at 5% of the rest, which is 4.75% overall.
            if (distToWater > 0f && Random.value < 0.05f) {
                // Dive target: 6 units ahead and 20 units down.
                MovementPosition = transform.position + (transform.forward * 6f) + (-transform.up * 20f);
                MovementPosition = ClampToBounds(MovementPosition);
                ReplicatedPlayAnimation(ANIMATION_DIVE);
            } else if (distToWater > 0f && Random.value < 0.05f) {
                MovementPosition = transform.position + (transform.forward * 6f);
                MovementPosition = ClampToBounds(MovementPosition);
                ReplicatedPlayAnimation(ANIMATION_ROLLOVER);
            } else {
                Vector3 dir = transform.forward;
                if (Random.value < 0.05f) {
                    // Now and then jumps to a random point around the target. The forward
                    // direction is blended 40% toward a random vector with a random sign, then
                    // scaled by CircleRadius.
                    float anticlockwise = (Random.value < 0.5f) ? 1 : -1;
                    Vector3 tmp = Vector3.Lerp(dir, Random.insideUnitSphere * anticlockwise, 0.4f);
                    MovementPosition = CurrentTarget.transform.position + (tmp * CircleRadius);
                    MovementPosition = ClampToBounds(MovementPosition);
                } else {
                    //Calculate position to head to
                    Vector3 tmp = transform.position + (dir * 6f);

                    //Clamp to circling radius
                    Vector2 clamped = ClampPositionToCircle(new Vector2(CurrentTarget.transform.position.x, CurrentTarget.transform.position.z), CircleRadius, new Vector2(tmp.x, tmp.z));

                    //Lerp to target position
                    float height = Mathf.Lerp(MovementPosition.y, CurrentTarget.transform.position.y, 8f * Prinelix.FixedTime.TimeStep(this));

                    //Construct vector
                    Vector3 newPos = new Vector3(clamped.x, height, clamped.y);

                    //Set vector
                    MovementPosition = newPos;
                    MovementPosition = ClampToBounds(MovementPosition);
                }
            }
        }

        UPDATE_MOVEMENT();
    }

    void Dive() {
        Spray();
        if (_anim != null) {
            _anim.CrossFade("Dive", 0.5f);
        }
        // The tail-force coroutine runs on this whale and pushes nearby rigidbodies after its own
        // delay.
        StartCoroutine(_whaleTailForce.DiveForce());
    }

    void RollOver() {
        Spray();
        if (_anim != null) {
            _anim.CrossFade("RollOver", 0.5f);
        }
        StartCoroutine(_whaleTailForce.DiveForce());
    }

    void Attempt_Spray() {
        if (_lastSpitTime > _nextSpitTime) {
            Spray();
        }
    }

    void Spray() {
        // No spray while the airhole is more than 0.25 below the surface. The timer is left as it
        // is, so the next circling update tries again.
        if (_airhole.position.y < -0.25f)
            return;

        _lastSpitTime = 0f;
        // Integer overload with an exclusive maximum, so the next wait is 15 to 59 seconds.
        _nextSpitTime = Random.Range(15, 60);
        _spitParticle.Play(true);

        OnAttackedRaft();
    }

    void AttemptWhaleSound() {
        _lastWhaleNoise += Prinelix.FixedTime.TimeStep(this);
        if (_lastWhaleNoise < _nextWhaleNoise)
            return;

        // Out of range the timer keeps growing, so the sound plays as soon as the target comes
        // within 75 units.
        if (Vector3.Distance(CurrentTarget.transform.position, transform.position) > 75f)
            return;

        PlayerWhaleSound();
    }

    void PlayerWhaleSound() {
        _lastWhaleNoise = 0f;
        // Next sound after 30 to 119 seconds.
        _nextWhaleNoise = Random.Range(30, 120);
        OnAttacked();
    }

    void CheckWaterSpray() {
        float distToWater = _tailWaterSpray.transform.position.y;
        if (distToWater > 0f) {
            // The state checks keep the particle system from being restarted or stopped on every
            // update.
            if (_tailWaterSpray.isStopped) {
                _tailWaterSpray.Play(true);
            }
        } else {
            if (_tailWaterSpray.isPlaying) {
                _tailWaterSpray.Stop(true);
            }
        }
    }

    void CheckWaterSpit() {
        // Caps the timer at 10 seconds past the due time; with a 30-second wait it stops advancing
        // at 40.
        if (_lastSpitTime >= _nextSpitTime + 10f)
            return;

        _lastSpitTime += Prinelix.FixedTime.TimeStep(this);
    }

    /// <summary>
    /// Only ids 2 and 3 trigger whale-specific actions; any other id is handled by the base class
    /// alone.
    /// </summary>
    protected override void PlayAnimation(byte animationId) {
        base.PlayAnimation(animationId);
        switch (animationId) {
            case ANIMATION_DIVE:
                Dive();
                break;
            case ANIMATION_ROLLOVER:
                RollOver();
                break;
        }
    }
}
