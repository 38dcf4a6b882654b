/*
 * Declares a single method, RunCoroutine, that hands an IEnumerator to whatever implements it.
 */
using System.Collections.Generic;
using System.Collections;

namespace Ceto.Common.Threading.Scheduling
{
    public interface ICoroutine 
    {
        void RunCoroutine(IEnumerator e);
    }

}
