/*
 * Launches the player's rigidbody when Space is pressed, or on mobile when the lower half of the
 * screen is touched, but only while it is nearly at rest. Each jump detaches it from its parent,
 * turns on its collider and physics and pushes it. Leaving every camera's view ends the game once.
 */
using UnityEngine;
using UnityEngine.UI;

public class bl_PlayerMovement : MonoBehaviour
{
    [SerializeField] private Vector3 JumpForce;
    private Rigidbody m_Rigid;
    private Transform m_Transform;
    private Collider m_Collider;
    [HideInInspector] public int JumpCount = 0;
    private bl_GameManager GameManager;
    private  bool Death = false;

    void Awake()
    {
        m_Transform = this.transform;
        m_Rigid = this.GetComponent<Rigidbody>();
        m_Collider = this.GetComponent<Collider>();
        GameManager = bl_GameManager.Instance;
        // Stays off until the first jump turns it back on.
        m_Collider.enabled = false;
    }

    void Update()
    {
        if (m_Rigid == null || bl_Tutorial.isTutorial)
            return;
       
        InputControll();
    }

    void InputControll()
    {
        // Input is ignored while moving faster than 0.1, so a jump can't be chained in mid-air.
        if (m_Rigid.velocity.magnitude > 0.1f)
            return;

        if (bl_Utils.IsMobile)
        {
            MobileInput();
        }
        else
        {
            bool jump = (bl_Utils.IsMobile) ? Input.GetMouseButtonDown(0) : Input.GetKeyDown(KeyCode.Space);
            if (jump)
            {
                Jump();
            }
        }
    }

    float rate;

    void MobileInput()
    {
        // A 0.2 second cooldown set after each touch jump keeps a held touch from firing every
        // frame.
        if (Time.time < rate)
            return;

        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.GetTouch(i);
            if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Stationary || t.phase == TouchPhase.Moved)
            {
                float ScreenMiddle = (Screen.height / 2);
                // Touch y is measured from the bottom, so only the lower half counts.
                if (t.position.y <= ScreenMiddle)
                {
                    Jump();
                    rate = Time.time + 0.2f;
                    break;
                }
            }
        }
    }

    void Jump()
    {
        bl_GameManager.GameStarted = true;
        m_Transform.parent = null;
        m_Collider.enabled = true;
        m_Rigid.isKinematic = false;
        m_Rigid.AddForce(JumpForce);
        JumpCount++;
        // Only the first jump starts the game.
        if (JumpCount < 2)
        {
            GameManager.OnStartGame();
        }
    }

    void OnBecameInvisible()
    {
        // The flag makes sure GameOver runs only once.
        if (Death)
            return;
        
        GameManager.GameOver();
        Death = true;
    }
}
