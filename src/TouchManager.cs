/*
 * Turns touches into bubble selection. Each frame it follows one finger: while that finger begins
 * or moves, a UI raycast finds bubbles under it and passes them to LevelManager.SelectBubble, and
 * when it lifts LevelManager.CheckWords runs. With no touches at all, the selection and raycast
 * state are reset. Raycasting and word checking are both skipped while TutorialManager reports an
 * active tutorial.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchManager : MonoBehaviour
{
    public Text text;
    public static TouchManager I
    {
        get;
        set;
    }

    /// <summary>
    /// Id of the finger that is selecting bubbles; -1 means none, so any finger may start a
    /// selection.
    /// </summary>
    private int _curFingerId;
    private RaycastHit2D hit;
    private Vector2 touchPos;

    public GraphicRaycaster GR;
    private PointerEventData _pointerEvent = new PointerEventData(null);
    private List<RaycastResult> _raycastResults = new List<RaycastResult>();

    private void Awake()
    {
        I = this;
    }

    private void Start()
    {
        _curFingerId = -1;
    }

    private void Update()
    {
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                // Once a finger has hit a bubble, touches from other fingers are ignored until it
                // lifts.
                if (touch.fingerId != _curFingerId && _curFingerId != -1)
                    continue;
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        DetectRaycast(touch);
                        break;
                    case TouchPhase.Moved:
                        DetectRaycast(touch);
                        break;
                    case TouchPhase.Stationary:
                        break;
                    case TouchPhase.Ended:

                        // Only the tracked finger ends a selection; a lifted finger that never hit
                        // a bubble does nothing.
                        if (_curFingerId == touch.fingerId)
                        {
                            _curFingerId = -1;
                            FindWords();
                        }

                        break;
                    // A canceled touch does not check words; the selection is cleared on the next
                    // frame with no touches.
                    case TouchPhase.Canceled:
                        break;
                }
            }
        }
        else
        {
            LevelManager.I._selectedBubbles.Clear();
            _pointerEvent = new PointerEventData(null);
            _raycastResults.Clear();
            _curFingerId = -1;
        }
    }

    private void DetectRaycast(Touch touch)
    {
        if (TutorialManager.I.IsTutorialActive)
        {
            return;
        }
        _pointerEvent.position = touch.position;
        // GraphicRaycaster.Raycast adds to the list rather than replacing it, hence the Clear
        // after use.
        GR.Raycast(_pointerEvent, _raycastResults);

        if (_raycastResults.Count > 0)
        {
            foreach (RaycastResult raycast in _raycastResults)
            {
                if (raycast.gameObject.tag.Equals("CellBubble"))
                {
                    // The finger is claimed on its first bubble hit, not at TouchPhase.Began, so a
                    // touch that starts on empty space can still start a selection when it moves
                    // onto a bubble.
                    _curFingerId = touch.fingerId;
                    // The tagged graphic sits two levels below the bubble object, so LevelManager
                    // receives the grandparent.
                    GameObject bubble = raycast.gameObject.transform.parent.gameObject.transform.parent.gameObject;

                    LevelManager.I.SelectBubble(bubble);
                }
            }
            _raycastResults.Clear();
        }
    }

    private void FindWords()
    {
        if (TutorialManager.I.IsTutorialActive)
        {
            return;
        }

        LevelManager.I.CheckWords();
    }
}
