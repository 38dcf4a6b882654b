/*
 * Declares an empty plain class with no fields or methods.
 */
namespace Prinelix.AccountServices
{
    public class GdkConnectedStorage
    {
    }
}
