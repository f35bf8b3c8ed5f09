/*
 * Handles one platform in a lane. While CanMove is true it slides along x in its lane's direction
 * and speed. A Respawn trigger recycles it unless the player is on it. When the player lands,
 * after 0.1 s it parents the player, scores the landing by distance from the platform centre,
 * shows floating text and plays a dip and colour flash. On first access the Transform property
 * inserts a generated parent: the parent carries the slide and the mesh is its child, so the dip
 * moves only the mesh locally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class bl_Platform : MonoBehaviour
{

    Transform m_Transform;
    bl_PlatformLine PlatformLine;
    bl_PlatformManager PlatformManager;
    Vector3 DefaulScale;
    [HideInInspector]
    public bool CanMove = false;
    bool PlayerInside;
    Material m_Mat;
    [HideInInspector] public Transform MoveObject;
    Vector3 defaultPosition;
    float defaultVertical;
    Color CurrentColor;
    bl_ScoreManager ScoreManager;
    bl_PlatformPointer Pointer;

    #region Unity Methods
    void Awake()
    {
        m_Transform = transform;
        DefaulScale = m_Transform.localScale;
        PlatformManager = FindObjectOfType<bl_PlatformManager>();
        // The platform's parent must carry a bl_PlatformLine, which supplies the direction and
        // speed.
        PlatformLine = transform.parent.GetComponent<bl_PlatformLine>();
        Pointer = bl_PlatformPointer.Instance;
        ScoreManager = bl_ScoreManager.Instance;
        // Renderer.material returns this renderer's own material instance, so colour changes
        // affect only this platform.
        m_Mat = GetComponent<Renderer>().material;
    }

    void Update()
    {
        if (CanMove)
        {
            Move();
        }
    }

    void Move()
    {
        // Moves the generated wrapper, not the mesh, so the dip animation on the mesh is not
        // overwritten.
        Vector3 NewPosition = Transform.localPosition;
        if (PlatformLine.m_Side == PlatformLineSide.Right)
        {
            NewPosition.x += Time.deltaTime * PlatformLine.MoveSpeed;
        }
        else
        {
            NewPosition.x -= Time.deltaTime * PlatformLine.MoveSpeed;
        }
        Transform.localPosition = NewPosition;
    }
    #endregion

    void OnTriggerEnter(Collider c)
    {
        if (c.transform.tag == "Player")
        {
            PlayerEnter(c.GetComponent<bl_PlayerMovement>());
        }
        else if(c.transform.tag == "Respawn")
        {
            Respawn();
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (c.transform.tag == "Player")
        {
            // Clearing PlayerInside lets the next Respawn trigger recycle the platform.
            PlayerInside = false;
        }
    }

    void PlayerEnter(bl_PlayerMovement t)
    {
        // Restarting by name means a second landing within 0.1 s replaces the pending one rather
        // than scoring twice.
        StopCoroutine("EnterDelay");
        StartCoroutine("EnterDelay", t.transform);
    }

    IEnumerator EnterDelay(Transform t)
    {
        yield return new WaitForSeconds(0.1f);

        // Parenting makes the player ride along with the mesh. z is zeroed so the player sits
        // centred in depth, and velocity is cleared so the player stops on the platform.
        t.parent = transform;
        t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, 0);
        t.GetComponent<Rigidbody>().velocity = Vector3.zero;
        int points = CalculatePointByCenter(t.transform.localPosition);
        bl_UIManager.Instance.SetText(t, points); 
        PlayerInside = true;
        StartCoroutine(DownEffect());
        ScoreManager.SetPoint(points);
        Pointer.Pointer(m_Transform);
    }

    void Respawn()
    {
        // A platform that is carrying the player is not recycled.
        if (PlayerInside)
            return;

        CanMove = false;
        PlatformLine.ResetPlatform(this);
    }

    public void ReInsert()
    {
        CurrentColor = PlatformManager.GetColor;
        m_Mat.SetColor("_UpColor", CurrentColor);
        // A random width within PlatformSizeRange, keeping the original height and depth.
        m_Transform.localScale = new Vector3(Random.Range(PlatformManager.PlatformSizeRange.x, PlatformManager.PlatformSizeRange.y), DefaulScale.y, DefaulScale.z);
        CanMove = true;
    }

    IEnumerator DownEffect()
    {
        m_Mat.SetColor("_UpColor", Color.white);
        // defaultPosition is the mesh's rest pose under the wrapper, captured by the Transform
        // getter. The mesh sinks to -0.2 at 1 unit per second shown in white, then rises back in
        // its colour and is snapped exactly to rest.
        while (defaultPosition.y > -0.2f)
        {
            defaultPosition.y -= Time.deltaTime;
            m_Transform.localPosition = defaultPosition;
            yield return null;
        }
        m_Mat.SetColor("_UpColor", CurrentColor);
        while (defaultPosition.y < defaultVertical)
        {
            defaultPosition.y += Time.deltaTime;
            m_Transform.localPosition = defaultPosition;
            yield return null;
        }
        defaultPosition.y = defaultVertical;
        m_Transform.localPosition = defaultPosition;
    }

    /// <summary>
    /// Points fall linearly with horizontal distance, because y is made equal before measuring.
    /// Example with MaxPoint 10 and scale.x 1: a distance of 0.25 gives x = 0.25*10/0.5 = 5, then
    /// 10-5 = 5 points. Zero distance gives 10, and any distance past half the width is clamped to
    /// 1.
    /// </summary>
    int CalculatePointByCenter(Vector3 point)
    {
        float MaxPoint = ScoreManager.MaxPoint;
        float VerticalCenter = m_Transform.localPosition.y + (m_Transform.localScale.y / 2);
        Vector3 PlatformCenter = new Vector3(m_Transform.localPosition.x, VerticalCenter, m_Transform.localPosition.z);
        point.y = VerticalCenter;
        float distance = Vector3.Distance(PlatformCenter, point) * m_Transform.localScale.x;
        float x = (distance * MaxPoint) / (m_Transform.localScale.x /2);
        x = MaxPoint - x;
        return Mathf.RoundToInt(Mathf.Clamp(x, 1, MaxPoint));
    }

    public Transform Transform
    {
        get
        {
            // The wrapper is built only once. Its creation also records the mesh's rest position
            // and height for DownEffect.
            if(MoveObject == null)
            {
                if(m_Transform == null) { m_Transform = transform; }
                GameObject np = new GameObject("Platform");
                MoveObject = np.transform;
                MoveObject.parent = m_Transform.parent;
                MoveObject.localPosition = m_Transform.localPosition;
                MoveObject.localScale = m_Transform.localScale;
                m_Transform.parent = MoveObject;
                defaultPosition = m_Transform.localPosition;
                defaultVertical = defaultPosition.y;
            }
            return MoveObject;
        }
    }
}
