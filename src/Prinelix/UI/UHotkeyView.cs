/*
 * Hotkey bar that spawns one element per hotkey, up to the layout's Elements, and hands them to a
 * HotkeyLayout asset for placement. Show and Hide toggle the container and its elements, and Show
 * plays a short fade-and-scale on the canvas group. Assignment notifications are passed on to
 * UnityEvents wired in the inspector. Initialize must run before Show or Hide, because _elements
 * is only created there.
 */
using Prinelix.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.UI
{
    public class UHotkeyView : HotkeyView
    {
        [SerializeField]
        private GameObject _container;
        [SerializeField]
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private HotkeyElementView _hotkeyElementPrefab;
        [SerializeField]
        private GameObject _hotkeyElementContainer;
        [SerializeField]
        private HotkeyLayout _layout;

        [SerializeField]
        private UnityEvent _assignmentCreated;
        [SerializeField]
        private UnityEvent _assignmentRemoved;
        [SerializeField]
        private UnityEvent _assignmentFailed;

        private IList<HotkeyElementView> _elements;

        public override void OnAssignmentCreated()
        {
            _assignmentCreated?.Invoke();
        }

        public override void OnAssignmentRemoved()
        {
            _assignmentRemoved?.Invoke();
        }

        public override void OnAssignmentFailed()
        {
            _assignmentFailed?.Invoke();
        }

        public override void Initialize(IEnumerable<HotkeyData> hotkeysData)
        {
            CreateHotkeyElements(hotkeysData);
        }

        private void CreateHotkeyElements(IEnumerable<HotkeyData> hotkeysData)
        {
            // Rebuilding clears any earlier elements, so repeated Initialize calls replace the
            // elements rather than add to them.
            _hotkeyElementContainer.transform.DestroyAllChildren();
            _elements = new List<HotkeyElementView>();

            var current = 0;
            foreach (var hotkeyData in hotkeysData)
            {
                var hotkeyElement = Instantiate(_hotkeyElementPrefab);
                hotkeyElement.transform.SetParent(_hotkeyElementContainer.transform, false);

                hotkeyElement.Initialize(hotkeyData);
                _elements.Add(hotkeyElement);

                current++;
                // Stops once current reaches Elements: with Elements 4 the loop ends after the
                // fourth element and ignores any further hotkeys.
                if (current > _layout.Elements - 1)
                {
                    break;
                }
            }

            _layout.DoLayout(_elements);
        }

        private void Awake()
        {
            // Matches the Visible flag to the container's state as set in the prefab.
            Visible = _container.activeSelf;
        }

        public override void Show()
        {
            // Passing true runs the completion of any running fade, snapping the canvas to full
            // alpha and scale before the new fade starts.
            LeanTween.cancel(gameObject, true);

            _container.SetActive(true);
            foreach (var element in _elements)
            {
                element.Show();
            }

            FadeInCanvas_OnBegin();
            // The start value is read after OnBegin, so it is 0.6: the first update gives alpha
            // 0.6 and scale 0.84, and at 1 both reach full. The 0.15 s tween ignores time scale,
            // so it still plays while the game is paused.
            LeanTween.value(gameObject, FadeInCanvas_OnUpdate, _canvasGroup.transform.localScale.x, 1f, 0.15f)
                .setOnComplete(FadeInCanvas_OnComplete)
                .setEase(LeanTweenType.easeOutCubic)
                .setIgnoreTimeScale(true);

            base.Show();
        }

        public override void Hide()
        {
            LeanTween.cancel(gameObject, true);

            foreach (var element in _elements)
            {
                element.Hide();
            }

            _container.SetActive(false);

            // Leaves the canvas at full alpha and scale, as a finished fade would.
            FadeInCanvas_OnComplete();
            base.Hide();

            base.Hide();
        }

        private void FadeInCanvas_OnBegin()
        {
            _canvasGroup.alpha = 0;
            _canvasGroup.transform.localScale = 0.6f * Vector3.one;
        }

        private void FadeInCanvas_OnUpdate(float value)
        {
            _canvasGroup.alpha = value;
            // Scale maps value 0..1 linearly onto 0.6..1; for example, value 0.5 gives 0.8.
            _canvasGroup.transform.localScale = (0.6f + 0.4f * value) * Vector3.one;
        }

        private void FadeInCanvas_OnComplete()
        {
            _canvasGroup.alpha = 1f;
            _canvasGroup.transform.localScale = Vector3.one;
        }
    }
}
