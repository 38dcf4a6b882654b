// Stand-in for Rewired: Rewired.Dev.ActionIdFieldInfo, the attribute on the game's action id constants.
using System;

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdFieldInfo : Attribute
    {
        public string categoryName;
        public string friendlyName;
    }
}
