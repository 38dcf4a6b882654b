/*
 * Reward entry that is set up from an IMissionReward through Initialize and exposes its transform
 * adapter.
 */
namespace Prinelix.UI
{
	public interface IMissionRewardElement
	{
		#region Properties

		ITransformViewAdapter Transform { get; }

		#endregion

		#region Public Methods

		void Initialize(IMissionReward reward);

		#endregion
	}
}
