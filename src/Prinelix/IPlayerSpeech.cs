/*
 * Plays speech by name for a given gender and an underwater flag.
 */
using UnityEngine;

namespace Prinelix
{
    public interface IPlayerSpeech
    {
        void Play(string name, int gender, bool underwater);
    }
}
