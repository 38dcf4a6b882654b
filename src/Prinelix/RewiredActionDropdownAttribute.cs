/*
 * Marker attribute, carrying no data, for fields and properties.
 */
using System;
using UnityEngine;

namespace Prinelix
{
    [AttributeUsage( validOn: AttributeTargets.Field | AttributeTargets.Property )]
    public class RewiredActionDropdownAttribute : Attribute
    {
       
    }
}
