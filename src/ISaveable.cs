// The game's contract for anything that writes itself to JSON and reads itself back.
using Prinelix.Serialization.Json;

public interface ISaveable
{
	JObject Save();
	void Load(JObject data);
}
