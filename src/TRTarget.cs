/*
 * Moves a target's height the way SRTarget does, but without a timer or spawning. Step is set from
 * outside: 0 rises toward the rest height and 1 sinks toward -4.
 */
using UnityEngine;

public class TRTarget : MonoBehaviour
{
    float newPos=-0.3610163F;
    public float targetSpeed;
    public int Step;
    
    // Update is called once per frame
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
