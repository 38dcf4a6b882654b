// The game's contract for one entry of an option button: its label and its tooltip (see OptionElementData, DescriptionAttribute).
public interface IOptionElementData
{
	string Text { get; }
	string Tooltip { get; }
}
