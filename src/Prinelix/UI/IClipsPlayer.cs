/*
 * Plays a clip sequence that is stepped as an IEnumerator<float>, can be skipped, and is
 * disposable.
 */
using System;
using System.Collections.Generic;
using Prinelix.UI;

namespace Prinelix.UI
{
	public interface IClipsPlayer : IDisposable
	{ 
		IEnumerator<float> Play_Sequence();
		void Skip();
	}
}
