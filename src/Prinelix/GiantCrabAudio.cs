/*
 * Audio for GiantCrab that adds no behaviour to AnimalAudioBase.
 */
namespace Prinelix
{
	public class GiantCrabAudio : AnimalAudioBase<GiantCrab>
	{
	}
}
