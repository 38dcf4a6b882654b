/*
 * Turns mission broadcaster callbacks into music track events raised through EventManager.
 * MissionStarted stores the mission's intro track, loop track and intro length. The first
 * EnteredProximity then runs a MEC coroutine that plays the intro, counts frame time until that
 * length passes, and switches instantly to the loop. MissionEnded kills the coroutine and rearms
 * proximity. Completion and failure raise the boss victory and failure tracks.
 */
using System.Collections.Generic;
using Prinelix;
using Prinelix.Events;
using MEC;
using UnityEngine;

public class MissionAudio : MonoBehaviour
{
    private TrackType _missionBattleIntroTrack;
    private TrackType _missionBattleLoopTrack;
    private float _missionBattleIntroTrackLength;

    private CoroutineHandle _battleAudioSequence;

    private bool _enteredProximity;

    public void MissionEventBroadcaster_MissionStarted(IMissionDetailsProvider missionDetailsProvider)
    {
        _missionBattleIntroTrack = missionDetailsProvider.MissionData.IntroTrack;
        _missionBattleLoopTrack = missionDetailsProvider.MissionData.LoopTrack;
        _missionBattleIntroTrackLength = missionDetailsProvider.MissionData.IntroTrackLength;
    }

    public void MissionEventBroadcaster_MissionCompleted(IMissionDetailsProvider missionDetailsProvider)
    {
        PlayTrack(TrackType.Boss_Victory);
    }

    public void MissionEventBroadcaster_MissionFailed()
    {
        PlayTrack(TrackType.Boss_Failed);
    }

    public void MissionEventBroadcaster_EnteredProximity()
    {
        // Repeated proximity events are ignored until MissionEnded clears the flag, so the intro
        // sequence starts once per mission.
        if(_enteredProximity)
        {
            return;
        }

        _battleAudioSequence = Timing.RunCoroutine(BattleAudio_Sequence());
        _enteredProximity = true;
    }

    private IEnumerator<float> BattleAudio_Sequence()
    {
        PlayTrack(_missionBattleIntroTrack);
        var timer = 0f;
        // For example, a 12 second intro at 60 frames per second switches to the loop after about
        // 720 frames.
        while(timer < _missionBattleIntroTrackLength)
        {
            timer += Time.deltaTime;
            yield return 0f;
        }

        PlayTrackInstantly(_missionBattleLoopTrack);
    }

    public void MissionEventBroadcaster_MissionEnded()
    {
        Timing.KillCoroutines(_battleAudioSequence);
        _enteredProximity = false;
    } 

    public void PlayTrackInstantly(TrackType track)
    {
        EventManager.RaiseEvent(new TrackEvent(track, TrackEventType.Play_Instantly));
    }

    public void PlayTrack(TrackType track)
    {
        EventManager.RaiseEvent(new TrackEvent(track, TrackEventType.Play));
    }

    public void StopTrack(TrackType track)
    {
        EventManager.RaiseEvent(new TrackEvent(track, TrackEventType.Stop));
    }
}
