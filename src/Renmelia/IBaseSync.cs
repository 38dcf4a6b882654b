/*
 * Sync contract over IEquatable values: set a target, set a start value, and get the current
 * value.
 */
using System;

namespace Renmelia
{
	public interface IBaseSync<T> where T : IEquatable<T>
	{
		void Set(T target);
		void SetStart(T start);
		T Get();
	}
}
