/*
 * Adds no behaviour of its own; it is a separate InteractiveObject subtype with an empty body.
 */
using UnityEngine;

using Renmelia;

namespace Prinelix
{
    public class InteractiveObject_COCONUT : InteractiveObject
    {}
}
