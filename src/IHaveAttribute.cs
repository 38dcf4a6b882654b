// The game's interface for objects that show one value (health, water, fuel, construction...) on a radial bar.
/// <summary>
/// An object with one displayed attribute: which icon it shows and its value, 0 to 1 (1 is full).
/// </summary>
public interface IHaveAttribute
{
    IconType Type { get; }

    float GetValue();
}
