/*
 * Turns key presses into named events and pairs each player's move with the other player's. Keys
 * are read every frame in a fixed order, white keys first and then black keys. Movement presses
 * alternate between two roles. An opening press raises the key's name with no payload and starts a
 * timer. A closing press raises the key's name with a KeyPressedEvent. Pause and reset are raised
 * by key name, independent of pairing.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public static KeyCode WhitePlayerUpEvent = KeyCode.W;
    public static KeyCode WhitePlayerRightEvent = KeyCode.D;
    public static KeyCode WhitePlayerDownEvent = KeyCode.S;
    public static KeyCode WhitePlayerLeftEvent = KeyCode.A;
    public static KeyCode BlackPlayerUpEvent = KeyCode.UpArrow;
    public static KeyCode BlackPlayerRightEvent = KeyCode.RightArrow;
    public static KeyCode BlackPlayerDownEvent = KeyCode.DownArrow;
    public static KeyCode BlackPlayerLeftEvent = KeyCode.LeftArrow;
    public static KeyCode ResetEvent = KeyCode.R;
    public static KeyCode PauseEvent = KeyCode.Escape;
    /// <summary>
    /// Seconds within which the closing press must arrive for the pair to count as in sync.
    /// </summary>
    private float _allowedTimeDifference = .5f;
    /// <summary>
    /// Advances only while a pair is open, and is reset to 0 when a pair opens.
    /// </summary>
    private float _currentTime;
    private bool hasStarted;
    private KeyCode previousKeyPressed;

    // Update is called once per frame
    private void Update()
    {
        // The timer advances before keys are read, so a pair opened and closed within the same
        // frame sees a time of 0.
        if (hasStarted)
        {
            _currentTime += Time.deltaTime;
        }

        if (Input.GetKeyDown(WhitePlayerUpEvent))
        {
            // Each movement key passes its counterpart on the other player; for example, W passes
            // UpArrow.
            _SendEvent(WhitePlayerUpEvent, BlackPlayerUpEvent);
        }

        if (Input.GetKeyDown(WhitePlayerRightEvent))
        {
            _SendEvent(WhitePlayerRightEvent, BlackPlayerRightEvent);    
        }

        if (Input.GetKeyDown(WhitePlayerDownEvent))
        { 
            _SendEvent(WhitePlayerDownEvent, BlackPlayerDownEvent);
        }

        if (Input.GetKeyDown(WhitePlayerLeftEvent))
        {
            _SendEvent(WhitePlayerLeftEvent, BlackPlayerLeftEvent);
        }

        if (Input.GetKeyDown(BlackPlayerUpEvent))
        {
            _SendEvent(BlackPlayerUpEvent, WhitePlayerUpEvent);
        }

        if (Input.GetKeyDown(BlackPlayerRightEvent))
        {
            _SendEvent(BlackPlayerRightEvent, WhitePlayerRightEvent);
        }

        if (Input.GetKeyDown(BlackPlayerDownEvent))
        {
            _SendEvent(BlackPlayerDownEvent, WhitePlayerDownEvent);
        }

        if (Input.GetKeyDown(BlackPlayerLeftEvent))
        {
            _SendEvent(BlackPlayerLeftEvent, WhitePlayerLeftEvent);
        }

        if (Input.GetKeyDown(PauseEvent))
        {
	        // Pause and reset are raised under the key's name, such as Escape, and Core subscribes
	        // using the same ToString.
	        EventManager.TriggerEvent(PauseEvent.ToString(), new PauseEvent());
        }

        if (Input.GetKeyDown(ResetEvent))
        {
            EventManager.TriggerEvent(ResetEvent.ToString(), new ResetEvent());
        }
    }

    private void _SendEvent(KeyCode keyCode, KeyCode matchingKeyCode)
    {
        // The press is in sync only if this key is the counterpart of the key that opened the pair
        // and no more than 0.5 s has passed. W then UpArrow after 0.3 s gives true, while W then
        // D, or W then W, gives false. Any closing press closes the pair, however late it comes.
        if (hasStarted)
        {
            Debug.Log($"InputManager:: matchingKeyCode == previousKeyPressed:: {matchingKeyCode == previousKeyPressed}\n" 
                      + $"_currentTime <= _allowedTimeDifference:: {_currentTime <= _allowedTimeDifference}");

            EventManager.TriggerEvent(keyCode.ToString(), new KeyPressedEvent(
                matchingKeyCode == previousKeyPressed &&
                _currentTime <= _allowedTimeDifference));
            hasStarted = false;
        }
        else
        {
            // An opening press waits with no time limit; the next movement key from either player
            // closes it.
            Debug.Log($"hasStarted::{keyCode}");
            EventManager.TriggerEvent(keyCode.ToString());
            hasStarted = true;
            _currentTime = 0f;
            previousKeyPressed = keyCode;
        }
    }
}
