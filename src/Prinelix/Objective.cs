/*
 * Models objectives as an abstract base with an id, a description, a completion flag and a
 * Completed event, plus a concrete Objective and decorators that wrap another objective. Complete
 * is one-shot: a second call returns early, and the handler list is cleared after it fires, so
 * each subscriber runs at most once. A decorator forwards id, description and completion state to
 * the wrapped objective but keeps its own Completed event; LocalizedObjective replaces only the
 * description with localized text.
 */
using System;
using UnityEngine;

namespace Prinelix
{
	[Serializable]
	public abstract class ObjectiveBase
	{
		public abstract int Id { get; }
		public abstract string Description { get; }
		public abstract bool IsCompleted { get; }

		public abstract void Complete();
		public abstract event Action<ObjectiveBase> Completed;
	}

	public class Objective : ObjectiveBase
	{
		[SerializeField]
		private int _id;
		[SerializeField]
		private string _description;

		public override int Id => _id;
		public override string Description => _description;

		public override bool IsCompleted => _isCompleted;

		private bool _isCompleted;

		public override event Action<ObjectiveBase> Completed;

		public Objective(int id)
		{
			_id = id;
		}


		public override void Complete()
		{
			if (_isCompleted)
			{
				return;
			}
			_isCompleted = true;
			Completed?.Invoke(this);
			Completed = null;
		}

		private Color GetColor()
		{
			if(_id == 0)
			{
				return Color.red;
			}
			else
			{
				return Color.white;
			}
		}
	}

	public abstract class ObjectiveDecoratorBase : ObjectiveBase
	{
		[SerializeField]
		private ObjectiveBase _objective;

		public override int Id => _objective.Id;
		public override string Description => _objective.Description;
		public override bool IsCompleted => _objective.IsCompleted;

		public override event Action<ObjectiveBase> Completed;

		protected ObjectiveDecoratorBase(ObjectiveBase objective)
		{
			_objective = objective;
		}

		/// <summary>
		/// Because IsCompleted reads the wrapped objective, completing the inner objective directly
		/// first makes this return early, and the decorator's own Completed subscribers are then
		/// never invoked.
		/// </summary>
		public override void Complete()
		{
			if (IsCompleted)
			{
				return;
			}

			// The inner objective completes first, so its subscribers run before the decorator's.
			_objective.Complete();
			Completed?.Invoke(this);
			Completed = null;
		}
	}

	public class LocalizedObjective : ObjectiveDecoratorBase
	{
		[SerializeField]
		private Language.LocalizedText _descriptionText = new Language.LocalizedText();
		public Language.LocalizedText DescriptionText
		{
			get => _descriptionText;
			set => _descriptionText = value;
		}

		/// <summary>
		/// The wrapped objective's description is not used; the text comes from DescriptionText.
		/// </summary>
		public override string Description => DescriptionText.ToString();

		public LocalizedObjective(ObjectiveBase objective) : base(objective)
		{ }
	}
}
