// Stand-in for outside code of unknown origin: namespaces that the game only names in `using` directives (no type of them is used).
namespace BinaryConverter
{
}

namespace EasPlatformService
{
}

namespace Etils.Extensions
{
}

namespace EventSystemsExtended
{
}

namespace TMBT
{
}

namespace UnityActionsManagers.GameStateMachine
{
}
