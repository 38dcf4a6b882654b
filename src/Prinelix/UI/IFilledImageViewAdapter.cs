/*
 * Image adapter that adds a fill value as a float that can be read and set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public interface IFilledImageViewAdapter : IImageViewAdapter
	{
		float Fill { get; set; }
	}
}
