// The camera view the player chooses in the options: first or third person.
namespace Prinelix
{
    public enum CameraViewMode
    {
        FIRST_PERSON,
        THIRD_PERSON
    }
}
