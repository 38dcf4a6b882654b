using System;

/// <summary>
/// Represents a description attribute that can be applied to fields in the game's data system.
/// This attribute stores text descriptions with an optional tooltip.
/// Implements IOptionElementData to be used in game menus and selection interfaces.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DescriptionAttribute : Attribute, IOptionElementData
{
    /// <summary>
    /// Private field that stores the main description text.
    /// Made readonly to ensure the description cannot be modified after initialization.
    /// </summary>
    private readonly string _text;
    
    /// <summary>
    /// Private field that stores the tooltip text.
    /// Made readonly to ensure the tooltip cannot be modified after initialization.
    /// </summary>
    private readonly string _tooltip;
    /// <summary>
    /// Gets the main description text.
    /// </summary>
    public string Text => _text;
    
    /// <summary>
    /// Gets the tooltip text that provides additional context.
    /// </summary>
    public string Tooltip => _tooltip;

    /// <summary>
    /// Initializes a new instance of the DescriptionAttribute class with the specified text and optional tooltip.
    /// </summary>
    /// <param name="text">The main description text.</param>
    /// <param name="tooltip">Optional additional information that provides context or help text for the described element.</param>
    public DescriptionAttribute(string text, string tooltip = "")
    {
        // Attribute arguments must be compile-time constants, so each field's text and tooltip are
        // fixed at build time. Omitting the tooltip stores an empty string, so Tooltip stays
        // non-null unless null is passed explicitly.
        _text = text;
        _tooltip = tooltip;
    }
}
