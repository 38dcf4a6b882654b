/*
 * Keeps one scene-wide dialogue host and spawns dialogue prefabs under its container through
 * static Show calls. The first instance to wake registers itself, and later ones are passed to
 * BravaNia.Destroy. Each dialogue is built inside a UserInterfaceContext for the caller's input,
 * then filled with text, icon, type, buttons and input in that order. The button-set overload adds
 * a new dialogue on top of any open ones, while the custom-action overload clears the container
 * first.
 */
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class DialogueBox : MonoBehaviour
    {
        private static DialogueBox _Instance;

        [SerializeField]
        private DialogueBoxViewAdapter _dialoguePrefab;
        [SerializeField]
        private GameObject _dialogueContainer;

        /// <summary>
        /// True while at least one dialogue sits in the container; false when no host is
        /// registered.
        /// </summary>
        public static bool Notifying
        {
            get
            {
                return _Instance != null && _Instance._dialogueContainer.transform.childCount > 0;
            }
        }

        private void Awake()
        {
            if (_Instance)
            {
                BravaNia.Destroy(this);
            }
            else
            {
                _Instance = this;
            }
        }

        private DialogueBoxViewAdapter _Show(Rewired.Player input, string title, string message, DialogueButton buttons, DialogueIcon icon, DialogueType type, bool keepCurrent)
        {
            // The context covers only creation and setup and is disposed when the block exits,
            // including on return.
            using (new UserInterfaceContext(RewiredUtilities.GetUserInterfaceFromInput(input)))
            {
                DialogueBoxViewAdapter pointer = Instantiate(_dialoguePrefab);
                pointer.transform.SetParent(_dialogueContainer.transform, false);

                pointer.Title.Text = title;
                pointer.Message.Text = message;
                // SetType must come before SetButtons, because the buttons' navigation checks
                // whether SetType turned on the input field.
                pointer.SetIcon(icon);
                pointer.SetType(type);
                pointer.SetButtons(buttons);
                pointer.SetInput(input);

                return pointer;
            }
        }

        private DialogueBoxViewAdapter _Show(Rewired.Player input, string title, string message, string action1, string action2, string action3, DialogueButton buttons, DialogueIcon icon, DialogueType type)
        {
            // Closes every open dialogue so only the new one remains.
            _dialogueContainer.transform.DestroyAllChildren();

            using (new UserInterfaceContext(RewiredUtilities.GetUserInterfaceFromInput(input)))
            {
                DialogueBoxViewAdapter pointer = Instantiate(_dialoguePrefab);
                pointer.transform.SetParent(_dialogueContainer.transform, false);

                pointer.Title.Text = title;
                pointer.Message.Text = message;
                // The actions must be set before SetButtons, since the Custom set builds its
                // buttons from them.
                pointer.Action1 = action1;
                pointer.Action2 = action2;
                pointer.Action3 = action3;
                pointer.SetIcon(icon);
                pointer.SetType(type);
                pointer.SetButtons(buttons);
                pointer.SetInput(input);

                return pointer;
            }
        }

        public static DialogueBoxViewAdapter Show(Rewired.Player inputId, string titleStringKey, string descriptionStringKey, DialogueButton buttons, DialogueIcon icon = DialogueIcon.None, DialogueType type = DialogueType.Base)
        {
            // Returns null when no host is registered, so callers must check before subscribing to
            // its events.
            return _Instance?._Show(inputId, titleStringKey, descriptionStringKey, buttons, icon, type, false);
        }

        public static DialogueBoxViewAdapter Show(Rewired.Player input, string title, string message, string action1, string action2, string action3, DialogueIcon icon = DialogueIcon.None, DialogueType type = DialogueType.Base)
        {
            return _Instance?._Show(input, title, message, action1, action2, action3, DialogueButton.Custom, icon, type);
        }
    }
}
