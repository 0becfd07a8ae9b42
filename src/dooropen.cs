/*
 * Flips the linked Animator's Event bool each time it is interacted with.
 */
using UnityEngine;

public class dooropen : MonoBehaviour, IInteractible
{
    public Animator kapianim;
    public void Interact()
    {
        kapianim.SetBool("Event" , !kapianim.GetBool("Event"));
    }
}
