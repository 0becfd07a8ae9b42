/*
 * Drives one pop-up target: it rises toward a fixed height, and after TargetTime seconds it sinks
 * and asks its ShootingRange to spawn the next target. SR is set by ShootingRange.SpawnSoldiers
 * right after Instantiate, which is before Start runs the timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SRTarget : MonoBehaviour
{
    public ShootingRange SR;
    public bool IsScored;
    public float targetSpeed;
    public int TargetTime;
    float newPos=-0.3610163F;
    public int Step;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(TargetCoroutine());
    }
    IEnumerator TargetCoroutine()
    {
        Step=0;
        yield return new WaitForSeconds(TargetTime);
        NextTarget();
    }

    /// <summary>
    /// Step works as a one-shot guard: only the first call moves it to 1, so repeated calls never
    /// spawn extra targets.
    /// </summary>
    public void NextTarget()
    {
        if(Step==0)
        {
            Step=1;
            SR.SpawnSoldiers();
        }
    }
    /// <summary>
    /// Each frame moves targetSpeed of the remaining height gap; Step 1 sinks toward -4 at half
    /// that rate.
    /// </summary>
    void Update()
    {
        if(Step==0)
        {
            newPos = Mathf.Lerp(transform.position.y, -0.3610163f, targetSpeed);
        }
        if(Step==1)
        {
            newPos=Mathf.Lerp(transform.position.y, -4, targetSpeed/2);
        }
        transform.position = new Vector3(transform.position.x, newPos, transform.position.z);
    }
}
