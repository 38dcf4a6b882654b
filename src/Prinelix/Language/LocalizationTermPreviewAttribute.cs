/*
 * Attribute for fields or properties that hold a localization term, with a public Preview flag.
 */
using UnityEngine;

namespace Prinelix.Language
{
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public class LocalizationTermPreviewAttribute : System.Attribute
    {
        public bool Preview;
    }
}
