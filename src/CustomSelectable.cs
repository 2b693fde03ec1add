/*
 * Extends Selectable with UnityEvents for click, pointer down, up, enter and exit, long tap, and
 * the start and finish of a submit. Pointer down and submit both start a hold timer that Update
 * advances, and reaching longTapTime fires the long-tap event once. A long tap then blocks the
 * click that follows the release. On submit, a longTapTime of 0 presses at once and a coroutine
 * restores the visual state after the fade. Otherwise the coroutine waits while the input module's
 * submit action stays held, then fires the finish event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;
using System.Collections;
using System;
using UnityEngine.InputSystem.UI;

public class CustomSelectable : Selectable, IPointerClickHandler, ISubmitHandler, IPointerEnterHandler, IPointerExitHandler
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent { }

    /// <summary>
    /// FormerlySerializedAs keeps listeners saved under the old field name "onClick".
    /// </summary>
    [FormerlySerializedAs("onClick")]
    [SerializeField]
    private ButtonClickedEvent m_OnClick = new();
    [SerializeField]
    private ButtonClickedEvent m_OnClickFinish = new();
    [SerializeField]
    private ButtonClickedEvent m_OnClickStart = new();
    [SerializeField]
    private ButtonClickedEvent m_OnPointerDown = new();
    [SerializeField]
    private ButtonClickedEvent m_OnPointerLongTap = new();
    [SerializeField]
    private ButtonClickedEvent m_OnPointerUp = new();

    /// <summary>
    /// Hold time in seconds. A value of 0 makes submit press immediately instead of timing a hold.
    /// </summary>
    public float longTapTime = 2f;
    /// <summary>
    /// Seconds held so far. It is advanced with scaled Time.deltaTime, so a time scale of 0 stops
    /// long taps.
    /// </summary>
    private float time;
    private bool isDown;
    /// <summary>
    /// Set when a long tap fires and cleared only on the next pointer down. OnPointerClick reads it
    /// after the release.
    /// </summary>
    private bool longTapped;

    [SerializeField]
    private ButtonClickedEvent m_OnPointerEnter = new();
    [SerializeField]
    private ButtonClickedEvent m_OnPointerExit = new();

    protected CustomSelectable()
    { }
    private void Update()
    {
        if (isDown)
        {
            time += Time.deltaTime;

            if(time >= longTapTime)
            {
                Debug.Log("Long Tap");
                // Clearing isDown here makes the event fire once per hold rather than every later
                // frame.
                isDown = false;
                longTapped = true;
                m_OnPointerLongTap?.Invoke();
            }
            
        }
    }
    public ButtonClickedEvent onClick
    {
        get { return m_OnClick; }
        set { m_OnClick = value; }
    }

    public ButtonClickedEvent onClickStart
    {
        get { return m_OnClickStart; }
        set { m_OnClickStart = value; }
    }

    public ButtonClickedEvent onClickFinish
    {
        get { return m_OnClickFinish; }
        set { m_OnClickFinish = value; }
    }

    public ButtonClickedEvent onPointerDown
    {
        get { return m_OnPointerDown; }
        set { m_OnPointerDown = value; }
    }
    public ButtonClickedEvent onPointerLongTap
    {
        get { return m_OnPointerLongTap; }
        set { m_OnPointerLongTap = value; }
    }
    public ButtonClickedEvent onPointerUp
    {
        get { return m_OnPointerUp; }
        set { m_OnPointerUp = value; }
    }
    void Press()
    {
        // Rechecked because Press is also reached from OnSubmit without the earlier guard.
        if (!IsActive() || !IsInteractable())
            return;

        UISystemProfilerApi.AddMarker("Button.onClick", this);
        m_OnClick.Invoke();
    }

    /// <summary>
    /// Call all registered IPointerClickHandlers.
    /// </summary>
    /// <remarks>
    /// Register listeners with the EventTrigger or Button components to have events call into this function.
    /// </remarks>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        // After a long tap the release does not also count as a click.
        if (!IsActive() || !IsInteractable() || longTapped)
            return;

        Press();
    }

    /// <summary>
    /// This will be called if the Button has legacy navigation set up and is selected, and then receives a submit event (e.g. the enter key on the keyboard).
    /// </summary>
    /// <remarks>
    /// Register listeners with the EventTrigger or Button component to have events call into this function.
    /// </remarks>
    public virtual void OnSubmit(BaseEventData eventData)
    {
        if(longTapTime == 0)
        {
            Press();
        }
        else
        {
            // With a hold time set, submit never calls Press. It only starts the timer and the
            // start event.
            onClickStart?.Invoke();

            isDown = true;
            time = 0f;
        }
        

        // if we get set disabled during the press
        // don't run the coroutine.
        if (!IsActive() || !IsInteractable())
            return;

        DoStateTransition(SelectionState.Pressed, false);
        StartCoroutine(OnFinishSubmit());
    }


    private IEnumerator OnFinishSubmit()
    {
        float fadeTime = colors.fadeDuration;
        float elapsedTime = 0f;

        yield return null;

        // With longTapTime 0 this loops until fadeDuration passes in unscaled time. Otherwise it
        // loops while the submit action of the InputSystemUIInputModule on the current
        // EventSystem's object is held.
        while (longTapTime == 0 && elapsedTime < fadeTime ||
               longTapTime > 0 &&
               EventSystem.current.GetComponent<InputSystemUIInputModule>().submit.action.IsPressed())
        {
            if(longTapTime == 0)
            {
                elapsedTime += Time.unscaledDeltaTime;
            }
            yield return null;
        }

        if(longTapTime > 0)
        {
            elapsedTime = fadeTime;
        }

        DoStateTransition(currentSelectionState, false);

        // Ending the submit stops the timer, so a release before longTapTime cancels the long tap.
        isDown = false;
        m_OnClickFinish?.Invoke();
    }

    /// <summary>
    /// Elapsed hold seconds. They reset to 0 on pointer down, pointer up and submit start.
    /// </summary>
    public float CurrentTime => time;

    public ButtonClickedEvent onPointerEnter
    {
        get { return m_OnPointerEnter; }
        set { m_OnPointerEnter = value; }
    }
    public ButtonClickedEvent onPointerExit
    {
        get { return m_OnPointerExit; }
        set { m_OnPointerExit = value; }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        if (!IsActive() || !IsInteractable())
            return;

        isDown = true;
        // Each new press clears the previous long-tap block.
        longTapped = false;
        time = 0f;
        m_OnPointerDown?.Invoke();
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        if (!IsActive() || !IsInteractable())
            return;

        // The up event fires before the timer is cleared, so listeners can still read CurrentTime.
        m_OnPointerUp?.Invoke();

        isDown = false;
        time = 0f;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // Enter and exit events fire even when the control is not interactable.
        m_OnPointerEnter?.Invoke();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        m_OnPointerExit?.Invoke();
    }
}
