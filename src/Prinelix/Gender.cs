// Values of a player's gender (IPlayer.Gender), as EGameGenderMode numbers them.
namespace Prinelix
{
    /// <summary>
    /// The values are int constants cast from EGameGenderMode, so they compare directly with int
    /// fields and follow any change to that enum.
    /// </summary>
    public static class Gender
    {
        public const int Male = (int)EGameGenderMode.Male;
        public const int Female = (int)EGameGenderMode.Female;
    }

    /// <summary>
    /// Holds no values of its own: it repeats Gender's constants under another name, as
    /// PlayerGender below also does.
    /// </summary>
    public static class StrandedGender
    {
        public const int Male = Gender.Male;
        public const int Female = Gender.Female;
    }

    public static class PlayerGender
    {
        public const int Male = Gender.Male;
        public const int Female = Gender.Female;
    }
}
