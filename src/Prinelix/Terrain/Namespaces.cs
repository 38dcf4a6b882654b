// The game's terrain namespace of buildable entities, which its files import but whose types live elsewhere; declared so the import stands.
namespace Prinelix.Terrain.Entities.Buildables { }
