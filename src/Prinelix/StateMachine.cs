/*
 * Runs per-state behaviour by reflection: when CurrentState changes, methods named after the state
 * plus a suffix, such as Explore_Update or Idle_EnterState, are resolved, cached and bound to
 * delegate fields. Update and FixedTick forward to the current state's delegates on non-client
 * instances, while clients are routed to the ReplicantUpdate and ReplicantFixedUpdate hooks
 * instead. A state change starts the old state's exit coroutine before rebinding, then the new
 * state's enter coroutine. The component stays registered with FixedTicker while enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Renmelia;
using UnityEngine;

namespace Prinelix
{
	public class StateMachine<T> : MultiplayerBehaviour, IFixedTick where T : MonoBehaviour
	{

		/// <summary>
		/// Keyed by state value, then by suffix; misses are stored too, as the default delegate, so
		/// reflection runs once per state and suffix.
		/// </summary>
		Dictionary<object, Dictionary<string, Delegate>> _methodCache = new Dictionary<object, Dictionary<string, Delegate>>();

		private object _currentState;
		public object CurrentState
		{
			get
			{
				return _currentState;
			}
			set
			{
				// Assigning the current state again does nothing, and the first assignment always
				// applies because _currentState starts null.
				if (_currentState != null && _currentState.Equals(value))
				{
					return;
				}

				_previousState = _currentState;
				_currentState = value;

				// ApplyStateChange rebinds using the already updated _currentState.
				ApplyStateChange();
			}
		}

		private object _previousState;

		//Proxy instead of gameobject calls //Don't really like it
		#region Proxy
		Action DoUpdate = DoNothing;
		Action DoLateUpdate = DoNothing;
		Action DoFixedUpdate = DoNothing;

		Action<Collider> DoOnTriggerEnter = DoNothingCollider;
		Action<Collider> DoOnTriggerExit = DoNothingCollider;

		Action<Collision> DoOnCollisionEnter = DoNothingCollision;
		Action<Collision> DoOnCollisionExit = DoNothingCollision;

		Func<IEnumerator> EnterState = DoNothingCoroutine;
		Func<IEnumerator> ExitState = DoNothingCoroutine;
		#endregion

		#region Do Nothing
		static void DoNothing() { }
		static void DoNothingCollider(Collider collider) { }
		static void DoNothingCollision(Collision collider) { }
		static IEnumerator DoNothingCoroutine() { yield break; }

		#endregion

		IEnumerator EnterStateEnumerator;

		IEnumerator ExitStateEnumerator;

		void Update()
		{
			//Don't do anything if they are waiting to load
			if (LevelLoader.IsLoading(gameObject) || MPExtensions.IsClient(Game.Mode))
			{
				// Clients run ReplicantUpdate even while the level is loading.
				if (MPExtensions.IsClient(Game.Mode))
				{
					ReplicantUpdate();
				}
				return;
			}

			DoUpdate();
		}

		public FixedTickRate Rate
		{
			get
			{
				return FixedTickRate.Quarter;
			}
		}

		/// <summary>
		/// Reports the ticker entry as active only while the component is active and enabled.
		/// </summary>
		bool IFixedTick.Active {
			get {
				return isActiveAndEnabled;
			}
		}

		public virtual void FixedTick()
		{
			//Don't do anything if they are waiting to load
			if (LevelLoader.IsLoading(gameObject) || MPExtensions.IsClient(Game.Mode))
			{
				if (MPExtensions.IsClient(Game.Mode))
				{
					ReplicantFixedUpdate();
				}
				return;
			}

			DoFixedUpdate();
		}

		/// <summary>
		/// Registration follows the enabled state, and the null check skips it when no FixedTicker
		/// instance exists.
		/// </summary>
		protected virtual void OnEnable() { FixedTicker.Instance?.Add(this); }
		protected virtual void OnDisable() { FixedTicker.Instance?.Remove(this); }

		void GetCurrentStateMethods()
		{
			DoUpdate = GetDelegate<Action>("Update", DoNothing);
			DoLateUpdate = GetDelegate<Action>("LateUpdate", DoNothing);
			DoFixedUpdate = GetDelegate<Action>("FixedUpdate", DoNothing);

			DoOnTriggerEnter = GetDelegate<Action<Collider>>("OnTriggerEnter", DoNothingCollider);
			DoOnTriggerExit = GetDelegate<Action<Collider>>("OnTriggerExit", DoNothingCollider);

			DoOnCollisionEnter = GetDelegate<Action<Collision>>("OnCollisionEnter", DoNothingCollision);
			DoOnCollisionExit = GetDelegate<Action<Collision>>("OnCollisionExit", DoNothingCollision);

			EnterState = GetDelegate<Func<IEnumerator>>("EnterState", DoNothingCoroutine);
			ExitState = GetDelegate<Func<IEnumerator>>("ExitState", DoNothingCoroutine);
		}

		TDelegate GetDelegate<TDelegate>(string mth, TDelegate def) where TDelegate : class
		{
			Dictionary<string, Delegate> methodCacheInstance;

			if (!_methodCache.TryGetValue(_currentState, out methodCacheInstance))
			{
				methodCacheInstance = new Dictionary<string, Delegate>();
				_methodCache[_currentState] = methodCacheInstance;
			}

			Delegate func;

			//Cache Cigarette
			if (!methodCacheInstance.TryGetValue(mth, out func))
			{
				// The name is the state's ToString plus "_" and the suffix, so state Flee with
				// suffix Update looks up Flee_Update, whether public or not.
				MethodInfo methodInfo = GetType().GetMethod(_currentState.ToString() + "_" + mth, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);

				if (methodInfo != null)
				{
					// Lets EnterState and ExitState be plain void methods; the wrapper runs
					// the method and returns an empty coroutine.
					if (typeof(TDelegate) == typeof(Func<IEnumerator>) && methodInfo.ReturnType != typeof(IEnumerator))
					{
						// Enter and exit methods not returning IEnumerator are bound as
						// parameterless Actions, so they must take no arguments.
						var action = Delegate.CreateDelegate(typeof(Action), this, methodInfo) as Action;
						func = new Func<IEnumerator>(() =>
						{
							action();
							return DoNothingCoroutine();
						});
					}
					else
					{
						// Any other method is bound directly to this instance, so its signature
						// must match the delegate type.
						func = Delegate.CreateDelegate(typeof(TDelegate), this, methodInfo);
					}
				}
				else
				{
					func = def as Delegate;
				}

				methodCacheInstance[mth] = func;
			}

			return func as TDelegate;
		}

		private void ApplyStateChange()
		{
			if (ExitState != null && gameObject.activeInHierarchy)
			{
				// ExitState still points at the previous state here, so the exit coroutine must
				// start before GetCurrentStateMethods rebinds it; coroutines start only on an
				// object active in the hierarchy.
				StartCoroutine(ExitState());
			}

			GetCurrentStateMethods();

			if (EnterState != null && gameObject.activeInHierarchy)
			{
				StartCoroutine(EnterState());
			}
		}

		protected virtual void PlayAnimation(byte animationId)
		{
		}

		protected virtual void ReplicantUpdate()
		{

		}

		protected virtual void ReplicantFixedUpdate()
		{

		}
	}
}
