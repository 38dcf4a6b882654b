/*
 * Marker attribute for fields or properties that hold a localization term; it carries no data.
 */
using UnityEngine;

namespace Prinelix.Language
{
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public class LocalizationTermDropdownAttribute : System.Attribute
    {
    }
}
