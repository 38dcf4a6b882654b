using System;

namespace Renmelia
{
    /// <summary>
    /// <para>Replicate attribute</para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class Replicate : Attribute
    {
    }
}
