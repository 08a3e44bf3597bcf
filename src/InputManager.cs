/*
 * Samples keyboard, mouse and joystick input in Update and caches it in fields that other code
 * reads through properties. It detects joystick connection changes and dispatches JoystickPlugged.
 * It picks joystick or keyboard axes for the left stick and applies the inverted-controls option
 * from GameManager. It can lock the left vertical axis until the axis moves past a threshold.
 * Cutscene events switch the player-input flag off and on.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager>
{
    bool m_playerInputEnable = true;
    bool m_aButtonDown;
    bool m_aButtonUp;
    bool m_aButtonHeld;
    bool m_xButtonDown;
    bool m_xButtonUp;
    bool m_xButtonHeld;
    bool m_bButtonDown;
    bool m_bButtonUp;
    bool m_bButtonHeld;
    bool m_startButtonDown;
    bool m_rightTriggerDown;
    bool m_recenterCamera;
    bool m_moveCameraToRight;
    bool m_moveCameraToLeft;
    float m_leftStickVerticalAxis;
    float m_leftStickVerticalAxisRaw;
    float m_leftStickHorizontalAxis;
    float m_rightStickHorizontalAxis;
    float m_rightStickVerticalAxis;
    float m_rightStickHorizontalAxisRaw;
    float m_rightStickVerticalAxisRaw;
    /// <summary>
    /// How far the left vertical axis must move from its value at LockLeftStickVerticalAxis before
    /// the lock releases. With 0.15, a lock taken at 0.5 releases once the axis goes above 0.65 or
    /// below 0.35.
    /// </summary>
    [SerializeField] float m_leftStickVAOnTakeOffUnlockTreshold = 0.15f;

    bool m_leftStickVerticalAxisLocked;
    float m_leftStickVerticalAxisOnTakeOff;

    float m_mouseY;
    float m_mouseX;
    float m_mouseYRaw;
    float m_mouseXRaw;

    Vector2 m_mousePosition = Vector2.zero;
	
    CameraController m_cameraController;
	
    GameManager m_gameManager;

    [HideInInspector]
    public bool JoystickPlugged = false;

    #region Property
    public bool AButtonDown { get => m_aButtonDown; }
    public bool AButtonUp { get => m_aButtonUp; }
    public bool AButtonHeld { get => m_aButtonHeld; }

    public bool XButtonDown { get => m_xButtonDown; }
    public bool XButtonUp { get => m_xButtonUp; }
    public bool XButtonHeld { get => m_xButtonHeld; }

    public bool BButtonDown { get => m_bButtonDown; }
    public bool BButtonUp { get => m_bButtonUp; }
    public bool BButtonHeld { get => m_bButtonHeld; }

    public bool StartButtonDown { get => m_startButtonDown; }
    public bool RightTriggerDown { get => m_rightTriggerDown; }
    public bool RecenterCamera { get => m_recenterCamera; }
    public bool MoveCameraToRight { get => m_moveCameraToRight; }
    public bool MoveCameraToLeft { get => m_moveCameraToLeft; }

    public float LeftStickVerticalAxis { get => m_leftStickVerticalAxis; }
    public float LeftStickVerticalAxisRaw { get => m_leftStickVerticalAxisRaw; }
    public float LeftStickHorizontalAxis { get => m_leftStickHorizontalAxis; }
    public float RightStickHorizontalAxis { get => m_rightStickHorizontalAxis; }
    public float RightStickVerticalAxis { get => m_rightStickVerticalAxis; }
    public float RightStickHorizontalAxisRaw { get => m_rightStickHorizontalAxisRaw; }
    public float RightStickVerticalAxisRaw { get => m_rightStickVerticalAxisRaw; }
    public bool PlayerInputEnable { get => m_playerInputEnable; }
    /// <summary>
    /// Reads the option on every access, so a toggle takes effect at once.
    /// </summary>
    public bool InvertedVerticalAxis {  get => m_gameManager.GetOption("Inverted controls"); }

    public bool LeftStickVerticalAxisLocked { get => m_leftStickVerticalAxisLocked; }

    public float MouseY { get => m_mouseY; }
    public float MouseX { get => m_mouseX; }
    public float MouseYRaw { get => m_mouseYRaw; }
    public float MouseXRaw { get => m_mouseXRaw; }
    #endregion

    protected override void Awake()
    {
        base.Awake();
        // GameManager is taken from a parent object, so this component must sit under it. The
        // camera controller reference is read from it once, here.
        m_gameManager = GetComponentInParent<GameManager>();
        m_cameraController = m_gameManager.CameraController;
        this.BindUntilDestroy<bool>("CutScene", OnCutScene);
    }

    void Update()
    {
        // Only the first joystick name is checked, and an empty first name is treated as
        // unplugged. Each branch also requires the opposite plugged state, so the event fires only
        // on a change. An empty name array changes nothing.
        if (Input.GetJoystickNames().Length > 0 && Input.GetJoystickNames()[0].Length > 0 && !JoystickPlugged)
        {
            JoystickPlugged = true;
            UnibusEvent.Unibus.Dispatch("JoystickPlugged", JoystickPlugged);
            Debug.Log("Joystick plugged");
        }
        else if(Input.GetJoystickNames().Length > 0 && Input.GetJoystickNames()[0].Length == 0 && JoystickPlugged)
        {
            JoystickPlugged = false;
            UnibusEvent.Unibus.Dispatch("JoystickPlugged", JoystickPlugged);
            Debug.Log("Joystick Unplugged");
        }

        m_mousePosition = Input.mousePosition;

        // The mouse position is converted to viewport space (0 to 1 across the view) and remapped
        // to -2..2, so the view centre gives 0 and the left edge gives -2. Lerp clamps, so
        // positions outside the view stay within -2..2.
        Vector3 normalizedMousePos = m_cameraController.MainCamera.Camera.ScreenToViewportPoint(new Vector3(m_mousePosition.x, m_mousePosition.y, 0));
		
        m_mouseX = Mathf.Lerp(-2, 2, normalizedMousePos.x);
        m_mouseY = Mathf.Lerp(-2, 2, normalizedMousePos.y);

        m_mouseXRaw = Input.GetAxisRaw("Mouse X");
        m_mouseYRaw = Input.GetAxisRaw("Mouse Y");

        m_aButtonDown = Input.GetButtonDown("Action");
        m_aButtonUp = Input.GetButtonUp("Action");
        m_aButtonHeld = Input.GetButton("Action");

        m_bButtonDown = Input.GetButtonDown("Brake");
        m_bButtonUp = Input.GetButtonUp("Brake");
        m_bButtonHeld = Input.GetButton("Brake");

        m_xButtonDown = Input.GetButtonDown("Interact");
        m_xButtonUp = Input.GetButtonUp("Interact");
        m_xButtonHeld = Input.GetButton("Interact");

        m_startButtonDown = Input.GetButtonDown("Option");
        m_recenterCamera = Input.GetButtonDown("CenterCam");
        // The trigger is read as an axis, so any non-zero value counts as pressed.
        m_rightTriggerDown = Input.GetAxis("Poo") != 0;
        m_moveCameraToLeft = Input.GetButton("MoveCamToLeft");
        m_moveCameraToRight = Input.GetButton("MoveCamToRight");

        // A joystick uses its own axis names; otherwise the default Horizontal and Vertical axes
        // drive the left stick.
        if (JoystickPlugged)
        {
            m_leftStickHorizontalAxis = Input.GetAxis("LeftStickHorizontal");
            m_leftStickVerticalAxis = Input.GetAxis("LeftStickVertical");
            m_leftStickVerticalAxisRaw = Input.GetAxisRaw("LeftStickVertical");
        }
        else
        {
            m_leftStickHorizontalAxis = Input.GetAxis("Horizontal");
            m_leftStickVerticalAxis = Input.GetAxis("Vertical");
            m_leftStickVerticalAxisRaw = Input.GetAxisRaw("Vertical");
        }
        // Only the smoothed vertical axis is flipped. It is negated when inverted controls are
        // off, so a device value of 0.8 becomes -0.8, while the raw value keeps the device sign.
        m_leftStickVerticalAxis *= m_gameManager.GetOption("Inverted controls") == false ? -1 : 1;
        m_rightStickHorizontalAxisRaw = Input.GetAxisRaw("RightStickHorizontal");
        m_rightStickVerticalAxisRaw = Input.GetAxisRaw("RightStickVertical");

        // The stored value and the current value are both taken after the inversion, so the
        // comparison uses one sign convention.
        if (m_leftStickVerticalAxisLocked)
        {
            if(Mathf.Abs(m_leftStickVerticalAxisOnTakeOff - m_leftStickVerticalAxis) > m_leftStickVAOnTakeOffUnlockTreshold)
            {
                m_leftStickVerticalAxisLocked = false;
            }
        }
    }

    public void TogglePlayerInput(bool toggle)
    {
        m_playerInputEnable = toggle;
    }
	
    /// <summary>
    /// Records the current left vertical axis as the reference value. Update clears the lock once
    /// the axis moves past the threshold from it.
    /// </summary>
    public void LockLeftStickVerticalAxis()
    {
        m_leftStickVerticalAxisOnTakeOff = m_leftStickVerticalAxis;
        m_leftStickVerticalAxisLocked = true;
    }
    /// <summary>
    /// A true status disables player input and false restores it.
    /// </summary>
    private void OnCutScene(bool status)
    {
        if (status)
        {
            TogglePlayerInput(false);
        }
        else
        {
            TogglePlayerInput(true);
        }
    }
}
