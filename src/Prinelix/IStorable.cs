/*
 * Store reports success as a bool, while Release returns nothing.
 */
namespace Prinelix
{
    public interface IStorable
    {
        bool Store();
        void Release();
    }
}
