/*
 * Declares marker attributes that carry no data. Six of them may be placed only on fields, and
 * each names a component lookup: on the object itself, on its children or on its parents, for one
 * component or for a set. The last one may be placed only on methods. None of them has behaviour
 * of its own; any meaning comes from code that reflects over fields and methods.
 */
using System;
using UnityEngine;

namespace Prinelix
{
    [AttributeUsage( AttributeTargets.Field)]
    public class PREFAB_PROCESSOR_GetComponentAttribute : Attribute
    {
        public PREFAB_PROCESSOR_GetComponentAttribute() {}
    }

    [AttributeUsage( AttributeTargets.Field)]
    public class PREFAB_PROCESSOR_GetComponentsAttribute : Attribute
    {
        public PREFAB_PROCESSOR_GetComponentsAttribute() {}
    }
	
    [AttributeUsage( AttributeTargets.Field)]
    public class PREFAB_PROCESSOR_GetComponentInChildrenAttribute : Attribute
    {
        public PREFAB_PROCESSOR_GetComponentInChildrenAttribute() {}
    }

    [AttributeUsage( AttributeTargets.Field)]
    public class PREFAB_PROCESSOR_GetComponentsInChildrenAttribute : Attribute
    {
        public PREFAB_PROCESSOR_GetComponentsInChildrenAttribute() {}
    }
    
    /// <summary>
    /// Unlike the others, this class name and the next do not end in Attribute, so applying them
    /// needs the full class name and there is no shorter form.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field)]
    public class PREFAB_PROCESSOR_GetComponentInParent : Attribute
    {
        public PREFAB_PROCESSOR_GetComponentInParent() {}
    }
    
    [AttributeUsage( AttributeTargets.Field)]
    public class PREFAB_PROCESSOR_GetComponentsInParent : Attribute
    {
        public PREFAB_PROCESSOR_GetComponentsInParent() {}
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PREFAB_PROCESSOR_ExecuteOnProcessAttribute : Attribute
    {
        public PREFAB_PROCESSOR_ExecuteOnProcessAttribute() { }
    }
}
