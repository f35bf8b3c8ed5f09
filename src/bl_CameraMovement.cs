/*
 * Moves the camera rig along negative local z at MoveSpeed once the game has started, and plays a
 * damped random shake on a child transform. The child's local pose, captured in Awake, is where
 * every shake ends, so repeated shakes never leave it drifted. Shake restarts its coroutine by
 * name, so a new shake cuts off one that is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class bl_CameraMovement : MonoBehaviour
{

    #region Public members
    [Header("References")]
    [SerializeField] Transform ShakeCamera = null;
    [Header("Settings")]
    public bool CanShake = true;
    public float MoveSpeed = 2;
    public float ShakeAmount = 0.25f;
    #endregion
    Transform m_Transform;
    Vector3 originalCamPos;
    Vector3 OriginalCamRot;

    #region Unity Methods
    void Awake()
    {
        m_Transform = transform;
        // The rest pose has to be read here, before any shake can run, and ShakeCamera must be
        // assigned in the inspector for these reads to succeed.
        originalCamPos = ShakeCamera.localPosition;
        OriginalCamRot = ShakeCamera.localEulerAngles;
    }

    void Update()
    {
        if (!bl_GameManager.GameStarted)
            return;

        Move();
    }
    #endregion

    #region Public Functions
    void Move()
    {
        Vector3 NewPosition = m_Transform.localPosition;
        // Scaled by deltaTime so speed is per second: at MoveSpeed 2 the rig covers 2 units per
        // second toward negative z.
        NewPosition.z -= Time.deltaTime * MoveSpeed;
        m_Transform.localPosition = NewPosition;
    }

    public void Shake()
    {
        if (!CanShake)
            return;

        // Stopping first makes a second call restart the half-second shake instead of running two
        // coroutines on the same transform.
        StopCoroutine("ShakeIE");
        StartCoroutine("ShakeIE");
    }

    public void FinalShake()
    {
        // The larger amplitude is stored on the component, so any later Shake call also uses 1.5.
        ShakeAmount = 1.5f;
        Shake();
    }
    #endregion

    #region CameraShake

    public IEnumerator ShakeIE()
    {
        float elapsed = 0.0f;
        float duration = 0.5f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            float percentComplete = elapsed / duration;
            // The damper stays 1 for the first 75% of the duration, then falls linearly to 0; at
            // percentComplete 0.875, 4*0.875-3 = 0.5, so damper is 0.5.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= ShakeAmount * damper;
            y *= ShakeAmount * damper;
            // Lerping by deltaTime*15 eases toward each random target instead of snapping. z stays
            // at its rest value, and the rotation tilts by ten times the offset in degrees.
            ShakeCamera.localPosition = Vector3.Lerp(ShakeCamera.localPosition, new Vector3(x, y, originalCamPos.z), Time.deltaTime * 15);
            ShakeCamera.localRotation = Quaternion.Slerp(ShakeCamera.localRotation, Quaternion.Euler(new Vector3(x * 10, y * 10, OriginalCamRot.z)), Time.deltaTime * 15);
            yield return null;
        }
        // Snap back to the exact rest pose, because the eased motion never lands on it by itself.
        ShakeCamera.localPosition = originalCamPos;
        ShakeCamera.localEulerAngles = OriginalCamRot;
    }
    #endregion
}
