// Stand-in for I2 Localization: the I2.Loc namespace, which the game imports but whose types it does not use.
namespace I2.Loc
{
}
