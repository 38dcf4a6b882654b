/*
 * Runs a radial menu whose elements sit on a circle around the presenter. Start fills a pool of
 * elements and hides the menu, and Initialize stores one model list per element. Show, through
 * Refresh, pools the elements, destroys leftover placeholders, lays everything out again and
 * tweens the canvas in. UpdateSelector moves the selector from two Rewired axes, and CheckElements
 * enters the element lying at the selector's angle, with Element_Enter and Element_Exit updating
 * the labels. Update turns the select and secondary buttons into the public events, and it reads
 * Input every frame, so Input must be set first.
 */
using System;
using System.Collections.Generic;
using Prinelix.Utilities;
using Rewired;
using SharpNeatLib.Maths;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.UI
{
    using Player = global::Rewired.Player;
    public abstract class RadialMenuPresenterBase<TModel, TElement, TView> : ControllerBase
        where TModel : class, IRadialMenuModel
        where TElement : MonoBehaviour, IRadialMenuElement<TModel>
        where TView : RadialMenuViewAdapterBase<TModel, TElement>
    {
        /// <summary>
        /// Even divides 360 degrees by _elementLayoutCount and applies no rotation. FanAroundNorth
        /// steps by _angleSteps and turns the container by half the fan's span so the fan centres
        /// on north. None steps by _angleSteps and turns the container by _rotationAngle.
        /// </summary>
        public enum EElementDistributionType
        {
            None,
            Even,
            FanAroundNorth
        }

        /// <summary>
        /// Rewired action ids passed to the Player's button and axis queries.
        /// </summary>
        private const int MenuSelectAction = 30;
        private const int MenuSecondaryAction = 31;
        private const int MenuXAxis = 24;
        private const int MenuYAxis = 25;

        #region Public Events

        public event Action<IRadialMenuElement<TModel>> SelectionChanged;
        public event Action<IRadialMenuElement<TModel>> ElementClick;
        public event Action<IRadialMenuElement<TModel>> ElementSecondaryClick;
        public event Action<IRadialMenuElement<TModel>> ElementSecondaryShortPress;

        #endregion

        #region Editor Fields

        [SerializeField]
        private TView _view;
        /// <summary>
        /// Axis input is divided by 50 / _sensitivity, so the default 7 turns a full deflection
        /// into 0.14 of _elementRadius per UpdateSelector call.
        /// </summary>
        [SerializeField]
        private float _sensitivity = 7;
        [SerializeField]
        private int _elementLayoutCount = 8;
        [SerializeField]
        private EElementDistributionType _elementsDistributionType = EElementDistributionType.Even;
        [SerializeField]
        private float _angleSteps;
        /// <summary>
        /// Radius of the element circle, and also the scale of each selector step.
        /// </summary>
        [SerializeField]
        private float _elementRadius = 240;
        /// <summary>
        /// The selector is kept within this distance of the presenter's local position.
        /// </summary>
        [SerializeField] private float _selectorRadius;
        /// <summary>
        /// Percentage of half an angle step within which an element counts as hit; at 100 with 8
        /// Even slots, the window is 22.5 degrees either side.
        /// </summary>
        [Range(1f, 100f)]
        [SerializeField]
        private float _angleThreshold = 100;
        /// <summary>
        /// Fraction of _selectorRadius the selector must pass before any element can be entered.
        /// </summary>
        [Range(0, 1f)]
        [SerializeField]
        private float _activationPercentage = 0.7f;
        /// <summary>
        /// Read only by the None distribution.
        /// </summary>
        [SerializeField]
        private float _rotationAngle;
        /// <summary>
        /// Duration of the show and hide canvas tweens, which ignore time scale.
        /// </summary>
        [SerializeField]
        private float _easeTime = 0.15f;
        [SerializeField]
        private LeanTweenType _easeInType = LeanTweenType.easeOutCubic;
        [SerializeField]
        private LeanTweenType _easeOutType = LeanTweenType.easeInCubic;
        #endregion


        /// <summary>
        /// Idle elements. Start fills the pool with _elementLayoutCount instances, and PopElement
        /// creates more when it runs dry.
        /// </summary>
        private Stack<TElement> _elementsStack = new Stack<TElement>();
        /// <summary>
        /// Elements built from _models by Layout; PoolElements pushes them back onto the stack.
        /// </summary>
        private List<TElement> _activeElements = new List<TElement>();
        /// <summary>
        /// Elements handed in through InsertElement or InsertElementAtAngle. Pooling only reparents
        /// them and never pushes them onto the stack.
        /// </summary>
        private List<TElement> _extraElements = new List<TElement>();
        /// <summary>
        /// Slots claimed by InsertElement. Layout skips them, and LayoutElementPlaceholders still
        /// counts them.
        /// </summary>
        private HashSet<int> _reservedIndexes = new HashSet<int>();

        /// <summary>
        /// Rewired player read by Update and UpdateSelector.
        /// </summary>
        protected Player Input;

        /// <summary>
        /// Reseeded with 1 before every placeholder layout.
        /// </summary>
        private FastRandom _random = new FastRandom();

        /// <summary>
        /// Each inner list goes to one element's Initialize, in slot order.
        /// </summary>
        private IList<IList<TModel>> _models;
        private TElement _currentElement;
        private Vector3 _selectorMove;
        /// <summary>
        /// Accumulated selector offset; Show resets it to zero so each opening starts from the
        /// centre.
        /// </summary>
        private Vector3 _selectingPosition;
        /// <summary>
        /// True while the canvas fades in or out; CheckElements enters nothing during that time.
        /// </summary>
        private bool _animating;
        /// <summary>
        /// Set by GetConstrainedPosition once the selector is far enough out to select.
        /// </summary>
        private bool _active;
        /// <summary>
        /// Ids of the details fade tweens, kept so entering and leaving can cancel each other's
        /// fade.
        /// </summary>
        private int _fadeInTweenId;
        private int _fadeOutTweenId;
        /// <summary>
        /// True from the frame the secondary button goes down until Update classifies the press.
        /// </summary>
        private bool _secondaryPressTime;
        private float _secondaryPressTimer;

        #region Properties

        public TView View
        {
            get { return _view; }
        }

        public int ElementLayoutCount
        {
            get { return _elementLayoutCount; }
            // A new count takes effect at the next Layout. The pool made in Start keeps its size,
            // and PopElement creates extra elements on demand.
            set { _elementLayoutCount = value; }
        }

        /// <summary>
        /// Written into the title label by Clear whenever no element is entered.
        /// </summary>
        public virtual string Title { get; set; } = string.Empty;

        protected List<TElement> ActiveElements
        {
            get { return _activeElements; }
        }

        protected TElement CurrentElement
        {
            get { return _currentElement; }
        }
        #endregion

        #region Events

        /// <summary>
        /// _opened is raised at the start of Show, and _closed after the hide tween ends.
        /// </summary>
        [SerializeField]
        private UnityEvent _opened;
        [SerializeField]
        private UnityEvent _closed;

        #endregion

        #region MonoBehaviour Functions

        #region Event Handlers

        /// <summary>
        /// Each On* method raises its event only when it has subscribers; subclasses can override
        /// these methods to react first.
        /// </summary>
        protected virtual void OnSelectionChanged(IRadialMenuElement<TModel> element)
        {
            if (SelectionChanged != null) SelectionChanged(element);
        }
        protected virtual void OnElementClick(IRadialMenuElement<TModel> element)
        {
            if (ElementClick != null) ElementClick(element);
        }

        protected virtual void OnElementSecondaryClick(IRadialMenuElement<TModel> element)
        {
            if (ElementSecondaryClick != null) ElementSecondaryClick(element);
        }

        protected virtual void OnElementSecondaryShortPress(IRadialMenuElement<TModel> element)
        {
            if (ElementSecondaryShortPress != null) ElementSecondaryShortPress(element);
        }
        #endregion


        /// <summary>
        /// Logs an error and falls back to the null view adapter, then fills the pool and starts
        /// the hide fade.
        /// </summary>
        protected virtual void Start()
        {
            if (_view == null)
            {
                Debug.LogError(GetType() + ":: No view component assigned!");
                _view = NullRadialMenuViewAdapterBase.Instance as TView;
            }

            CreateElements();
            Hide();
        }

        /// <summary>
        /// Drops every subscriber so the destroyed presenter keeps no references to them.
        /// </summary>
        protected virtual void OnDestroy()
        {
            SelectionChanged = null;
            ElementClick = null;
            ElementSecondaryClick = null;
            ElementSecondaryShortPress = null;
        }
        #endregion

        /// <summary>
        /// Uses the same fallback as Start when the given view is not a TView.
        /// </summary>
        public override void SetView(ViewAdapterBase view)
        {
            _view = view as TView;
            if (_view == null)
            {
                Debug.LogError(GetType() + ":: No view component assigned!");
                _view = NullRadialMenuViewAdapterBase.Instance as TView;
            }
        }

        /// <summary>
        /// Only stores the reference; nothing is laid out until the next Refresh or Show.
        /// </summary>
        public void Initialize(IList<IList<TModel>> models)
        {
            _models = models;
        }

        /// <summary>
        /// Select has priority and ends the frame. A secondary press is timed across frames against
        /// the short-press time of Rewired input behavior 0. Releasing early raises
        /// ElementSecondaryClick, while holding past the threshold raises
        /// ElementSecondaryShortPress at once, without waiting for release. With a 0.25 s
        /// threshold, a 0.1 s tap gives a click, and a held button fires the other event on the
        /// frame the timer passes 0.25. The timer uses scaled Time.deltaTime.
        /// </summary>
        private void Update()
        {
            if (Input.GetButtonDown(MenuSelectAction))
            {
                Element_Click(_currentElement);
                return;
            }

            if (_secondaryPressTime)
            {
                float holdSeconds = Input.controllers.maps.GetInputBehavior(0).buttonShortPressTime;
                _secondaryPressTimer += Time.deltaTime;
                //if the complex action isn't pressed anymore or we had been pressing for more than x seconds
                if ((_secondaryPressTimer > holdSeconds) || !Input.GetButton(MenuSecondaryAction))
                {
                    _secondaryPressTime = false;

                    // A release when the timer exactly equals holdSeconds falls into the held
                    // case.
                    if (_secondaryPressTimer < holdSeconds)
                    {
                        Element_SecondaryClick(_currentElement);
                    }
                    else
                    {
                        Element_SecondaryShortPress(_currentElement);
                    }
                }

                return;
            }

            // Timing starts on the next frame, because the timing block returns before this check
            // on later frames.
            if (Input.GetButtonDown(MenuSecondaryAction))
            {
                _secondaryPressTimer = 0;
                _secondaryPressTime = true;
            }
        }

        /// <summary>
        /// Cancelling with completion first lets a running hide finish, raising _closed and hiding
        /// the view, before the view is shown again.
        /// </summary>
        public virtual void Show()
        {
            LeanTween.cancel(gameObject, true);

            _selectingPosition = Vector3.zero;
            Refresh();

            FadeInCanvas_OnBegin();

            // FadeInCanvas_OnUpdate maps the tweened value v to alpha v and scale 0.6 + 0.4v; the
            // run starts at the canvas's current x scale and ends at 1.
            LeanTween.value(gameObject, FadeInCanvas_OnUpdate, _view.CanvasGroup.transform.localScale.x, 1,
                    _easeTime).setOnComplete(FadeInCanvas_OnComplete)
                .setEase(_easeInType)
                .setIgnoreTimeScale(true);

           _opened?.Invoke();
            _view.Show();
        }

        /// <summary>
        /// Forgets the current element without calling its Exit, and sets _animating so nothing is
        /// entered during the fade. The tween runs to 0, which is alpha 0 and scale 0.6. Its
        /// completion restores full alpha and scale and clears _animating, then raises _closed and
        /// hides the view.
        /// </summary>
        public virtual void Hide()
        {
            LeanTween.cancel(gameObject, true);

            _currentElement = default(TElement);
            _animating = true;
            LeanTween.value(gameObject, FadeInCanvas_OnUpdate, _view.CanvasGroup.transform.localScale.x, 0,
                    _easeTime).setOnComplete(()=>
                {
                    FadeInCanvas_OnComplete();
                    _closed?.Invoke();
                    _view.Hide();
                })
                .setEase(_easeOutType)
                .setIgnoreTimeScale(true);
        }

        /// <summary>
        /// Exits and forgets the current element, returns every element to the pool and lays out
        /// again. Element_Exit ignores a null element, so this also works when nothing is entered.
        /// </summary>
        public void Refresh()
        {
            LeanTween.cancel(gameObject, true);

            Element_Exit(_currentElement);
            _currentElement = default(TElement);
            PoolElements();
            Layout();
        }

        private TElement CreateElement()
        {
            return Instantiate(_view.ElementPrefab);
        }

        private void CreateElements()
        {
            for (var i = 0; i < _elementLayoutCount; i++)
            {
                TElement element = CreateElement();
                PushElement(element);
            }
        }

        /// <summary>
        /// Active and extra elements are moved under the pooled container before the element
        /// container's children are destroyed. Only what is still left there, such as the
        /// placeholders, is destroyed.
        /// </summary>
        private void PoolElements()
        {
            foreach (TElement element in _activeElements)
                PushElement(element);

            foreach (TElement element in _extraElements)
            {
                element.transform.SetParent(_view.PooledElementContainer.Transform, false);
            }

            _activeElements.Clear();
            _extraElements.Clear();
            _reservedIndexes.Clear();

            _view.ElementContainer.DestroyAllChildren();
        }

        /// <summary>
        /// Creates a new instance when the pool is empty, so callers always get an element.
        /// Reparenting with worldPositionStays false keeps local values for the caller to
        /// overwrite.
        /// </summary>
        protected TElement PopElement()
        {
            TElement element = _elementsStack.Count > 0 ? _elementsStack.Pop() : CreateElement();
            element.transform.SetParent(_view.ElementContainer.Transform, false);
            return element;
        }

        private void PushElement(TElement element)
        {
            _elementsStack.Push(element);
            element.transform.SetParent(_view.PooledElementContainer.Transform, false);
        }

        /// <summary>
        /// Each call adds a clamped step to the accumulated position, then pulls the result back
        /// inside _selectorRadius. With _sensitivity 7 and full right deflection, x = 1 / (50/7) =
        /// 0.14, so the step is 0.14 * 240 = 33.6 units at the default radius. The image is turned
        /// by the atan2 angle minus 90 degrees so its up axis points from the menu's centre toward
        /// the selector.
        /// </summary>
        public void UpdateSelector()
        {
            var x = Input.GetAxis(MenuXAxis)/(50f/_sensitivity);
            var y = Input.GetAxis(MenuYAxis)/(50f/_sensitivity);

            var clampedX = Mathf.Clamp(x, -1f, 1f);
            var clampedY = Mathf.Clamp(y, -1f, 1f);
            
            var couldBeAt = _selectingPosition + new Vector3(clampedX, clampedY, 0)*_elementRadius;
            _selectorMove = couldBeAt;
            _view.SelectorImage.transform.localPosition = GetConstrainedPosition(transform.localPosition, _selectorMove);
            _selectingPosition = GetConstrainedPosition(transform.localPosition, _selectorMove);

            var diff = _view.SelectorImage.transform.position - transform.position;
            var ang = Mathf.Atan2(diff.y, diff.x)*Mathf.Rad2Deg;
            _view.SelectorImage.transform.rotation = Quaternion.AngleAxis(ang - 90, Vector3.forward);

            CheckSelectorPosition(_selectingPosition);
        }

        /// <summary>
        /// Both lists are checked, so inserted elements can be entered just like laid-out ones.
        /// </summary>
        private void CheckSelectorPosition(Vector3 position)
        {
            CheckElements(_activeElements, position);
            CheckElements(_extraElements, position);
        }

        /// <summary>
        /// Angles are measured clockwise from north in 0..360. An element is entered when three
        /// conditions hold: its angle is within (step/2)*_angleThreshold/100 degrees of the
        /// selector's angle, the selector is past the activation ring, and no show or hide fade
        /// runs. Entering a new element exits the previous one first. Otherwise the current element
        /// is exited only when Input.HasJoystick() is false, so a released stick keeps its
        /// selection.
        /// </summary>
        private void CheckElements(IList<TElement> elements, Vector3 position)
        {
            var posAngle = Angle(new Vector2(position.x, position.y));
            var angleStep = GetAngleStep();
            foreach (var element in elements)
            {
                var eleAngle = Angle(element.transform.position - transform.position);

                // With 8 Even slots and threshold 100 the window is 22.5 degrees: an element at 90
                // degrees is hit by a selector at 70 but not at 60.
                if (Mathf.Abs(Mathf.DeltaAngle(posAngle, eleAngle)) < (((angleStep / 2) * _angleThreshold) / 100) &&
                    _active && !_animating)
                {
                    if (_currentElement != element)
                    {
                        if (!_currentElement.IsNullOrDestroyed())
                        {
                            Element_Exit(_currentElement);
                        }

                        _currentElement = element;
                        Element_Enter(element);
                    }
                }
                else if (!Input.HasJoystick() && _currentElement == element)
                {
                    Element_Exit(element);
                    _currentElement = default(TElement);
                }
            }
        }

        /// <summary>
        /// Places one placeholder in each of slots 0 to count-1, where count is reserved slots plus
        /// model lists, capped at _elementLayoutCount. For example, 5 models, no reserved slots and
        /// 8 slots give placeholders in slots 0 to 4. Reseeding with 1 gives each placeholder the
        /// same pseudo-random spin on every layout.
        /// </summary>
        private void LayoutElementPlaceholders()
        {
            _random.Reinitialise(1);

            int count = Mathf.Min(_reservedIndexes.Count + (_models?.Count ?? 0), _elementLayoutCount);
            for (var i = 0; i < count; i++)
            {
                Component element = Instantiate(_view.ElementPlaceholderPrefab.Transform);
                element.transform.SetParent(_view.ElementContainer.Transform, false);
                // Moving it first draws it behind the elements, since Unity UI renders earlier
                // siblings first.
                element.transform.SetAsFirstSibling();

                float angle = GetAngleForIndex(i);
                // Using sin for x and cos for y puts angle 0 at the top and increases clockwise:
                // slot 2 of 8 lands at (radius, 0).
                float x = Mathf.Sin(angle);
                float y = Mathf.Cos(angle);

                element.transform.localPosition = new Vector3(x, y, 0)*_elementRadius;
                element.transform.localEulerAngles = new Vector3(0, 0, _random.Next()*360f);
            }
        }

        /// <summary>
        /// Fills free slots in order with model lists in order, skipping reserved slots, and stops
        /// once every model list has an element. Model lists beyond the free slots get none. With 3
        /// models and slot 1 reserved, slots 0, 2 and 3 receive models 0, 1 and 2.
        /// </summary>
        protected virtual void Layout()
        {
            LayoutElementPlaceholders();

            if (_models == null || _models.Count == 0)
                return;

            float rotationOffset = GetRotationOffsetDeg();
            int j = 0;
            for (int i = 0; i < _elementLayoutCount; i++)
            {
                if (_reservedIndexes.Contains(i))
                    continue;

                TElement element = PopElement();

                float angle = GetAngleForIndex(i);
                float x = Mathf.Sin(angle);
                float y = Mathf.Cos(angle);
                element.transform.localPosition = new Vector3(x, y, 0)*_elementRadius;
                // Turning each element by minus the offset cancels the container rotation set
                // below, so elements stay upright.
                element.transform.localEulerAngles = new Vector3(0, 0, -rotationOffset);
                element.Initialize(_models[j]);

                _activeElements.Add(element);

                j++;

                if (j > _models.Count - 1)
                    break;
            }

            // Rotating the container last turns all slots at once. For FanAroundNorth with 5 slots
            // of 30 degrees, the offset is 4*30/2 = 60, which moves slots 0..120 to -60..60 around
            // north.
            _view.ElementContainer.Transform.localEulerAngles = new Vector3(0, 0, rotationOffset);
        }

        /// <summary>
        /// Raises SelectionChanged for the current element; nothing happens when no element is
        /// entered.
        /// </summary>
        public void SelectCurrentElement()
        {
            Element_Select(_currentElement);
        }

        /// <summary>
        /// Places a caller-owned element in a slot and reserves that slot so Layout skips it. If
        /// the slot is already reserved, the call does nothing and the element stays where it was.
        /// The angle always comes from 2π/count*index, whatever the distribution type.
        /// </summary>
        protected virtual void InsertElement(TElement element, int index)
        {
            if (_reservedIndexes.Contains(index))
                return;

            element.transform.SetParent(_view.ElementContainer.Transform, false);

            var rotationOffset = GetRotationOffsetDeg();
            float angle = ((2*Mathf.PI)/_elementLayoutCount)*index;
            float x = Mathf.Sin(angle);
            float y = Mathf.Cos(angle);
            element.transform.localPosition = new Vector3(x, y, 0)*_elementRadius;
            element.transform.localEulerAngles = new Vector3(0, 0, -rotationOffset);

            _extraElements.Add(element);
            _reservedIndexes.Add(index);
        }

        /// <summary>
        /// ang is given in degrees clockwise from north. Without respectOffset, the container
        /// offset is added and the container's rotation then takes it back, so ang is the on-screen
        /// angle. With respectOffset, ang is measured in the container's rotated frame. No slot is
        /// reserved, so a laid-out element may share the spot.
        /// </summary>
        protected virtual void InsertElementAtAngle(TElement element, float ang, bool respectOffset = false)
        {
            element.transform.SetParent(_view.ElementContainer.Transform, false);

            var rotationOffset = GetRotationOffsetDeg();
            float angle = (respectOffset ? ang : (ang + rotationOffset)) * Mathf.Deg2Rad;
            float x = Mathf.Sin(angle);
            float y = Mathf.Cos(angle);
            element.transform.localPosition = new Vector3(x, y, 0)*_elementRadius;
            element.transform.localEulerAngles = new Vector3(0, 0, -rotationOffset);

            _extraElements.Add(element);
        }

        private void Element_Select(TElement element)
        {
            if (element != null)
                OnSelectionChanged(element);
        }

        /// <summary>
        /// A null SelectedValue resets the labels and skips the element's Enter. Otherwise the
        /// labels show the model, any pending details fade-out is cancelled, and the details group
        /// fades to 1 over 0.2 s.
        /// </summary>
        protected virtual void Element_Enter(TElement element)
        {
            TModel selected = element.SelectedValue;

            if (selected == null)
            {
                Clear();
                return;
            }

            _view.TitleLabel.Text = selected.GetDisplayName();
            _view.DescriptionLabel.Text = selected.GetDescription();

            element.Enter();

            LeanTween.cancel(gameObject, _fadeOutTweenId);
            _fadeInTweenId = LeanTween.value(gameObject, FadeDetailsCanvasGroup_OnUpdate, _view.DetailsCanvasGroup.Alpha, 1,
                    0.2f).setEase(LeanTweenType.easeOutCubic)
                .setIgnoreTimeScale(true).id;
        }

        /// <summary>
        /// Fades the details to 0. FadeDetailsCanvasGroup_OnComplete then writes Title back and
        /// fades them in again, so the text is swapped while the details are invisible.
        /// </summary>
        private void Element_Exit(TElement element)
        {
            if (element == null)
                return;
            element.Exit();
            LeanTween.cancel(gameObject, _fadeInTweenId);
            _fadeOutTweenId = LeanTween.value(gameObject, FadeDetailsCanvasGroup_OnUpdate, _view.DetailsCanvasGroup.Alpha, 0,
                    0.2f).setOnComplete(FadeDetailsCanvasGroup_OnComplete)
                .setEase(LeanTweenType.easeOutCubic)
                .setIgnoreTimeScale(true).id;
        }

        private void Element_Click(TElement element)
        {
            if (element != null)
                OnElementClick(element);
        }

        private void Element_SecondaryClick(TElement element)
        {
            if (element != null)
                OnElementSecondaryClick(element);
        }

        private void Element_SecondaryShortPress(TElement element)
        {
            if (element != null)
                OnElementSecondaryShortPress(element);
        }

        /// <summary>
        /// The element changes its own value, then Element_Enter runs again to refresh the labels;
        /// the returned bool is not used.
        /// </summary>
        public void NavigateLeft()
        {
            if (_currentElement != null)
            {
                _currentElement.NavigateLeft();
                Element_Enter(_currentElement);
            }
        }

        public void NavigateRight()
        {
            if (_currentElement != null)
            {
                _currentElement.NavigateRight();
                Element_Enter(_currentElement);
            }
        }

        /// <summary>
        /// Sets the starting state for the show tween; clearing puts Title in the label before any
        /// element is entered.
        /// </summary>
        private void FadeInCanvas_OnBegin()
        {
            _animating = true;
            _view.CanvasGroup.Alpha = 0;
            _view.CanvasGroup.transform.localScale = 0.6f * Vector3.one;
            _view.DetailsCanvasGroup.Alpha = 1;
            Clear();
        }

        private void FadeInCanvas_OnUpdate(float value)
        {
            _view.CanvasGroup.Alpha = value;
            // A value of 0 gives scale 0.6, and a value of 1 gives full scale.
            _view.CanvasGroup.transform.localScale = (0.6f + 0.4f * value) * Vector3.one;
        }

        private void FadeInCanvas_OnComplete()
        {
            _animating = false;
            _view.CanvasGroup.Alpha = 1;
            _view.CanvasGroup.transform.localScale = Vector3.one;
        }

        private void FadeDetailsCanvasGroup_OnUpdate(float value)
        {
            _view.DetailsCanvasGroup.Alpha = value;
        }

        private void FadeDetailsCanvasGroup_OnComplete()
        {
            Clear();
            LeanTween.value(gameObject, FadeDetailsCanvasGroup_OnUpdate, _view.DetailsCanvasGroup.Alpha, 1,
                    0.2f).setEase(LeanTweenType.easeOutCubic)
                .setIgnoreTimeScale(true);
        }

        protected virtual void Clear()
        {
            _view.TitleLabel.Text = Title;
            _view.DescriptionLabel.Text = string.Empty;
        }

        /// <summary>
        /// Degrees between neighbouring slots: 360/8 = 45 for 8 Even slots, otherwise the
        /// serialized _angleSteps.
        /// </summary>
        private float GetAngleStep()
        {
            if (_elementsDistributionType == EElementDistributionType.Even)
                return 360f / _elementLayoutCount;
            return _angleSteps;
        }

        /// <summary>
        /// Radians for a slot, clockwise from north before container rotation; for Even, slot 3 of
        /// 8 is 3π/4.
        /// </summary>
        private float GetAngleForIndex(int index)
        {
            if (_elementsDistributionType == EElementDistributionType.Even)
                return ((2 * Mathf.PI) / _elementLayoutCount) * index;
            return GetAngleStep() * Mathf.Deg2Rad * index;
        }

        /// <summary>
        /// Container rotation in degrees; the None distribution falls through to _rotationAngle.
        /// </summary>
        private float GetRotationOffsetDeg()
        {
            switch (_elementsDistributionType)
            {
                case EElementDistributionType.Even:
                    return 0;
                case EElementDistributionType.FanAroundNorth:
                    return ((_elementLayoutCount - 1) * GetAngleStep()) / 2;
            }

            return _rotationAngle;
        }

        /// <summary>
        /// Returns endPoint, pulled back onto the circle of _selectorRadius around midPoint when it
        /// lies outside. Sets _active when the distance exceeds
        /// _selectorRadius*_activationPercentage. With radius 100 and 0.7, a point 150 away moves
        /// to 100 along the same direction with _active true. A point 50 away is kept, and _active
        /// is false.
        /// </summary>
        private Vector3 GetConstrainedPosition(Vector3 midPoint, Vector3 endPoint)
        {
            var rad = (midPoint - endPoint).magnitude;

            _active = rad > (_selectorRadius * _activationPercentage);

            if (rad > _selectorRadius)
            {
                var a = endPoint - midPoint;
                var posMag = a.normalized;
                var res = (posMag * _selectorRadius) + midPoint;
                return res;
            }
            else
            {
                return endPoint;
            }
        }

        /// <summary>
        /// Returns degrees clockwise from north in [0, 360). Atan2(x, y) gives -180..180, and for x
        /// &lt; 0 the result has 360 added, so (-1, 0) gives -90 + 360 = 270.
        /// </summary>
        private float Angle(Vector2 angle)
        {
            //only works in 2d
            if (angle.x < 0)
            {
                return 360 - Mathf.Atan2(angle.x, angle.y) * Mathf.Rad2Deg * -1;
            }
            else
            {
                return Mathf.Atan2(angle.x, angle.y) * Mathf.Rad2Deg;
            }
        }
    }
}
