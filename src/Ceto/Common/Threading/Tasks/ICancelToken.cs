/*
 * Exposes a read-only Cancelled flag that implementers set and callers can read.
 */
namespace Ceto.Common.Threading.Tasks
{
    public interface ICancelToken
    {      
        bool Cancelled {get;}
    }
}
