/*
 * An IPlayerSpeech whose Play plays nothing and only logs an error.
 */
namespace Prinelix
{
   public class NullPlayerSpeech : NullObject<NullPlayerSpeech>, IPlayerSpeech
   {
      public void Play(string name, int gender, bool underwater) => UnityEngine.Debug.LogError("NullPlayerSpeech::Play:: Not implemented!");
   }
}
