/*
 * A single highlight placed over the platform the player has just landed on. Each Pointer call
 * restarts the effect. The effect attaches the highlight to the platform, flattens it onto the top
 * face, and then fades it from opaque to clear at 2 per second while widening it every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class bl_PlatformPointer : MonoBehaviour
{
    Transform m_Transform;
    Material m_Mat;
    static bl_PlatformPointer m_Instance;
    public static bl_PlatformPointer Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<bl_PlatformPointer>();
            return m_Instance;
        }
    }
    void Awake()
    {
        m_Transform = transform;
        m_Mat = GetComponent<Renderer>().material;
    }

    public void Pointer(Transform PlatformPoint)
    {
        StopCoroutine("PointerEffect");
        StartCoroutine("PointerEffect", PlatformPoint);
    }

    IEnumerator PointerEffect(Transform t)
    {
        // Unparenting first lets position, rotation and scale be set in world terms. Reparenting
        // afterwards keeps that world pose.
        m_Transform.parent = null;
        m_Transform.position = t.position;
        // Raises the highlight by half the platform's world height, which puts it on the top face
        // when the platform's pivot is centred.
        m_Transform.position += new Vector3(0, t.lossyScale.y / 2,0);
        m_Transform.rotation = t.rotation;
        m_Transform.localScale = new Vector3(t.lossyScale.x, 0.05f, t.lossyScale.z);
        m_Transform.parent = t;
        Color c = Color.white;
        c.a = 1;
        m_Mat.SetColor("_Color", Color.white);
        while (c.a > 0)
        {
            c.a -= Time.deltaTime * 2;
            m_Mat.SetColor("_Color", c);
            // The growth is per frame, not per second, so its size depends on frame rate; the fade
            // lasts about half a second.
            m_Transform.localScale += new Vector3(0.1f,0,0.1f) * 0.2f;
            yield return null;
        }
    }
}
