using System;
using Epic.OnlineServices;

namespace Epic.OnlineServices.Achievements
{
	/// <summary>
	/// This callback is fired when an attempt to query the achievement definitions has completed.
	/// </summary>
	/// <param name="data">A <see cref="Epic.OnlineServices.Achievements.OnQueryDefinitionsCompleteCallbackInfo" /> containing the output information and result</param>
	public delegate void OnQueryDefinitionsCompleteCallback(OnQueryDefinitionsCompleteCallbackInfo data);

	/// <summary>
	/// See <see cref="Epic.OnlineServices.Achievements.OnQueryDefinitionsCompleteCallback" />
	/// </summary>
	internal delegate void OnQueryDefinitionsCompleteCallbackInternal(IntPtr messagePtr);
}
