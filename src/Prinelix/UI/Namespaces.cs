// The game's UI namespaces that its files import but whose types now live in Prinelix.UI itself (the adapters, damage indicators, mission document and controllers); declared so the imports stand.
namespace Prinelix.UI.Architecture.IO.Menu.Adapters { }
namespace Prinelix.UI.DamageIndicators { }
namespace Prinelix.UI.MissionDocument { }
namespace Prinelix.UI.Controllers { }
