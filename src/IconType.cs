// The game's icon kinds for the radial bar (health, water, fuel, completion, construction) that objects with an attribute show.
/// <summary>
/// Which icon a radial bar shows next to its value. Health is the first value and the one a
/// view falls back to.
/// </summary>
public enum IconType
{
    Health,
    Water,
    Fuel,
    Completion,
    Construction
}
