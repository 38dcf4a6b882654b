/*
 * Shows and hides a dialogue panel, forwarding to the base only when the panel's active state
 * actually changes, so repeated Show or Hide calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class DialogueViewAdapter : ViewAdapterBase
    {
        [SerializeField]
        private GameObject _dialoguePanel;
        public GameObject DialogueContainer;
        public GameObject DialoguePrefab;

        public override void Show()
        {
            if (!_dialoguePanel.activeSelf)
            {
                _dialoguePanel.SetActive(true);
                base.Show();
            }
        }

        public override void Hide()
        {
            if (_dialoguePanel.activeSelf)
            {
                _dialoguePanel.SetActive(false);
                base.Hide();
            }
        }
    }
}
