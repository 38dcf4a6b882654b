/*
 * Scrolls a credits panel upward inside its canvas and raises Finished when the scroll ends. Show
 * activates the container, resets the panel to y 0, pads the footer group to 110% of the canvas
 * height, and starts a coroutine. The coroutine waits three seconds, then moves the panel up by
 * _speed units per second each frame until it passes a stop height. After three more seconds it
 * invokes Finished. Hide only deactivates the container.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EndGameCreditsView : MonoBehaviour
{
    [SerializeField]
    private GameObject _container;

    [SerializeField] private RectTransform _credits;
    [SerializeField] private GameObject _headerGroup;
    [SerializeField] private GameObject _footerGroup;
    [SerializeField] private RectTransform _footer;

    [SerializeField] private float _speed = 1f;

    public event Action Finished;

    private RectTransform _canvas;

    /// <summary>
    /// Drops all subscribers when the view is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        Finished = null;
    }

	public void Show()
    {
        if (!_container.activeInHierarchy)
        {
            _container.SetActive(true);
        }

        // The canvas is cached here because the stop test in Scroll_Sequence reads its height
        // every frame.
        _canvas = (RectTransform)GetComponentInParent<Canvas>().transform;

        Vector3 anchorPos = _credits.anchoredPosition;
        anchorPos.y = 0;
        _credits.anchoredPosition = anchorPos;

        // For example, a 1080 tall canvas gives the footer group a minimum height of 1188.
        _footerGroup.GetComponent<LayoutElement>().minHeight = _canvas.rect.height * 1.1f;

        StartCoroutine(Scroll_Sequence());
    }

    public void Hide()
    {
        if (_container.activeInHierarchy)
        {
            _container.SetActive(false);
        }
    }

    IEnumerator Scroll_Sequence()
    {
        yield return new WaitForSeconds(3f);

        bool stop = false;
        while (!stop)
        {
            Vector3 anchorPos = _credits.anchoredPosition;
            anchorPos.y += _speed * Time.deltaTime;
            _credits.anchoredPosition = anchorPos;

            // With a canvas of 1000, credits of 5000 and a footer of 1200, scrolling ends once y
            // passes 500 + 5000 - 600 = 4900.
            if (anchorPos.y > _canvas.rect.height / 2 + _credits.rect.height - _footer.rect.height / 2)
            {
                stop = true;
            }

            yield return null;
        }

        yield return new WaitForSeconds(3f);

        Finished?.Invoke();
    }
}
