// Namespaces of the game's multiplayer and account code that files name in `using` directives but whose types none of them uses.
namespace Renmelia.Designer.Settings.NodeSystem
{
}

namespace Renmelia.Gameplay
{
}

namespace Renmelia.Plat
{
}

namespace Prinelix.Bolt
{
}

namespace Prinelix.MP
{
}

namespace Prinelix.Networking
{
}

namespace Prinelix.Networking.Gyrocopter
{
}

namespace Prinelix.Server
{
}

namespace Prinelix.Obfuscated.Achievements
{
}
