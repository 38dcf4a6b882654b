/*
 * Exposes the Smoking component of an object that can be smoked.
 */
namespace Prinelix
{
    public interface ISmokable
    {
        Smoking Smoking { get; }
    }
}
