/*
 * Closes the generic animal audio behaviour over LandAnimal, giving a concrete component type.
 */
namespace Prinelix
{
    using UnityEngine;
    public class AnimalAudio : AnimalAudioBase<LandAnimal>
    {
    }
}
