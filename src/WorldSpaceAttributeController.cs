/*
 * Forwards show and hide requests for an inspector-assigned attribute to a world-space view. If no
 * view is assigned, Awake substitutes NullWorldSpaceAttributeView.Instance so later calls still
 * have a target.
 */
using UnityEngine;
using Prinelix;
using Sirenix.OdinInspector;

public class WorldSpaceAttributeController : SerializedMonoBehaviour
{
	[SerializeField]
	private WorldSpaceAttributeViewBase _view;

	[SerializeField]
	private IHaveAttribute _attribute;

	private void Awake()
	{
		if (_view == null)
		{
			_view = NullWorldSpaceAttributeView.Instance;
			Debug.LogError("");
		}
	}

	public void Activate(bool activate)
    {
        if(activate)
        {
            Show();
            return;
        }

		Hide();
	}

	public void Show()
    {
        _view.Show(_attribute);
    }

	public void Hide()
	{
		_view.Hide();
	}
}
