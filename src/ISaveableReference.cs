// The game's contract for a saveable object that other saved objects refer to by its reference id.
using Renmelia;

public interface ISaveableReference : ISaveable
{
	MiniGuid ReferenceId { get; set; }
}
