/// <summary>
/// Represents data for an option element in the game's settings menu.
/// Provides text and tooltip information for UI display of game options.
/// </summary>
public class OptionElementData : IOptionElementData
{
    // Private field to store the text content
    private readonly string _text;
    
    // Private field to store the tooltip content
    private readonly string _tooltip;
    /// <summary>
    /// Gets the text content for the option element.
    /// This is typically displayed as the main label or description for the option in the UI.
    /// </summary>
    public string Text => _text;
    
    /// <summary>
    /// Gets the tooltip content for the option element.
    /// This provides additional information that appears when hovering over the option in the UI.
    /// </summary>
    public string Tooltip => _tooltip;

    /// <summary>
    /// Initializes a new instance of the OptionElementData class.
    /// </summary>
    /// <param name="text">The main text content to display for the option.</param>
    /// <param name="tooltip">Optional tooltip text that provides additional information about the option.</param>
    public OptionElementData(string text, string tooltip = "")
    {
        // The tooltip defaults to an empty string, so callers that omit it can read Tooltip
        // without a null check. A null passed in explicitly is stored as it is.
        _text = text;
        _tooltip = tooltip;
    }
}
