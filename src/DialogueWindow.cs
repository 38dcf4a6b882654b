/*
 * Confirmation popup built on ViewAdapterBase. Awake hooks both Yes and No clicks to pass this
 * window's gameObject to PrinelixTeam.Destroy, Start calls the inherited Show, and SetTitle and
 * SetMessage fill the labels.
 */
using Prinelix.UI;
using Prinelix.Utilities;

/// <summary>
/// A popup that asks the player to confirm something
/// </summary>
public class DialogueWindow : ViewAdapterBase
{
    public UButtonViewAdapter YesButton;
    public UButtonViewAdapter NoButton;
    public ULabelViewAdapter TitleText;
    public ULabelViewAdapter MessageText;
    
    protected virtual void Awake()
    {
        // Unassigned buttons are skipped, so the popup can have one button or none.
        if (YesButton)
        {
            YesButton.Click += delegate { PrinelixTeam.Destroy(gameObject); };
        }
        
        if (NoButton)
        {
            NoButton.Click += delegate { PrinelixTeam.Destroy(gameObject); };
        }
    }
    
    protected virtual void Start()
    {
        Show();
    }

    public void SetTitle(string title)
    {
        // An unassigned label is skipped silently, but title must be non-null because ToUpper is
        // called on it.
        if (TitleText)
        {
            TitleText.Text = title.ToUpper();
        }
    }

    public void SetMessage(string message)
    {
        if (MessageText)
        {
            MessageText.Text = message;
        }
    }
}
