/*
 * An option button decorator that also carries a device instance id string, set once in the
 * constructor.
 */
namespace Prinelix.UI
{
    public class JoystickOptionButton : OptionButtonDecoratorBase
    {
        public string DeviceInstanceId { get; }

        public JoystickOptionButton(IOptionButtonViewAdapter button, string deviceInstanceId) : base(button)
        {
            DeviceInstanceId = deviceInstanceId;
        }
    }
}
