/*
 * Blends a rig's weight and this object's position toward a target. TargetChange sets the weight
 * goal to 1 and starts following the given transform, and TargetNull sets the goal to 0.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class targetLerp : MonoBehaviour
{
    public Rig gunrig;
    public Animator playerAnim;
    public float smoothTime;
    Transform targettake;
    float rigTarget;

    public void TargetChange(Transform Target)
    {
        rigTarget = 1;
        playerAnim.SetBool("enter", true);
        targettake = Target;
    }
    public void TargetNull(){
        rigTarget = 0;
        playerAnim.SetBool("enter", false);

    }
    private void Update()
    {

        // smoothTime is a per-frame fraction, not seconds. TargetNull leaves targettake set, so
        // following continues.
        gunrig.weight = Mathf.Lerp(gunrig.weight, rigTarget, smoothTime);
        if (targettake != null)
        {
            this.transform.position = Vector3.Lerp(this.transform.position, targettake.position, smoothTime);
        }
    }
}
