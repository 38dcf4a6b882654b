// The game's ways to start a first-person animation (Animater.Play): cut straight to it or cross-fade into it.
/// <summary>
/// None cuts to the new animation; Crossfade blends into it over the Animater's fade time.
/// </summary>
public enum AnimationBlendMode
{
    None,
    Crossfade
}
