/*
 * Sways a held weapon away from its starting local rotation in response to movement keys and mouse
 * motion, then eases it back. Each axis is scaled, clamped, added to the rest pose's yaw and roll,
 * and blended toward every frame.
 */
using UnityEngine;
public class WeaponRotationDrag : MonoBehaviour
{
    public float drag = 2.5f;
    public float Movementdrag = 2.5f;
    public float dragThreshold = -5f;
    public float smooth = 5.0f;

    /// <summary>
    /// The rest pose is captured in Start, and every offset is measured from it, so sway never
    /// builds up.
    /// </summary>
    private Vector3 localRotation;

    private void Start()
    {
        localRotation = transform.localEulerAngles;
    }

    private void Update()
    {
        // Both methods lerp the same rotation, so mouseShake blends on top of the result left by
        // movementShake.
        movementShake();
        mouseShake();
    }

    private void movementShake()
    {
        float XY = Input.GetAxis("Vertical") * Movementdrag;
        float XX = Input.GetAxis("Horizontal") * Movementdrag;
        if (dragThreshold >= 0)
        {
            // Clamps to within dragThreshold of zero, whatever its sign.
            XX = XX > dragThreshold ? dragThreshold : XX;
            XX = XX < -dragThreshold ? -dragThreshold : XX;
            XY = XY > dragThreshold ? dragThreshold : XY;
            XY = XY < -dragThreshold ? -dragThreshold : XY;
        }
        else
        {
            // With the default -5 this clamps to -5..5. Movementdrag 2.5 times an axis in -1..1
            // gives at most 2.5, so keys alone never reach the limit.
            XX = XX < dragThreshold ? dragThreshold : XX;
            XX = XX > -dragThreshold ? -dragThreshold : XX;
            XY = XY < dragThreshold ? dragThreshold : XY;
            XY = XY > -dragThreshold ? -dragThreshold : XY;
        }

        Quaternion tRot = Quaternion.Euler(localRotation.x, localRotation.y + XX, localRotation.z + XY);

        // The factor is deltaTime*smooth: at 60 fps with smooth 5, about 0.083 of the gap closes
        // each frame.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, tRot, Time.deltaTime * smooth);
    }
    private void mouseShake()
    {
        float XY = Input.GetAxis("Mouse Y") * drag;
        // Mouse X is negated, so sideways mouse motion yaws the weapon opposite to the mouse.
        float XX = -Input.GetAxis("Mouse X") * drag;

        if (dragThreshold >= 0)
        {

            XX = XX > dragThreshold ? dragThreshold : XX;
            XX = XX < -dragThreshold ? -dragThreshold : XX;
            XY = XY > dragThreshold ? dragThreshold : XY;
            XY = XY < -dragThreshold ? -dragThreshold : XY;
        }
        else
        {
            XX = XX < dragThreshold ? dragThreshold : XX;
            XX = XX > -dragThreshold ? -dragThreshold : XX;
            XY = XY < dragThreshold ? dragThreshold : XY;
            XY = XY > -dragThreshold ? -dragThreshold : XY;
        }

        Quaternion tRot = Quaternion.Euler(localRotation.x, localRotation.y + XX, localRotation.z + XY);

        transform.localRotation = Quaternion.Lerp(transform.localRotation, tRot, Time.deltaTime * smooth);
    }
}
