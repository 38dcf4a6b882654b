/*
 * Property attribute carrying one display string, set in the constructor and read through Name.
 */
using UnityEngine;

namespace Prinelix.Editor
{
    public class NameAttribute : PropertyAttribute
    {
        private readonly string _name;

        public string Name { get => _name; }

        public NameAttribute(string name)
        {
            _name = name;
        }
    }
}
