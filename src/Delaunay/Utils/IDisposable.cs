/*
 * Declares a Dispose method; inside Delaunay.Utils the name IDisposable resolves to this
 * interface, not System.IDisposable.
 */
using System;

namespace Delaunay.Utils
{
    public interface IDisposable
    {
        void Dispose();
    }
}
