using System;

namespace Renmelia
{
    /// <summary>
    /// <para>I Replicate attribute</para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class I_Replicate : Attribute
    {
    }
}
