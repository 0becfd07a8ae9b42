/*
 * When enabled, this unlocks and shows the cursor, then disables PlayerMovement and Gun on every
 * object tagged FindPlayer, which freezes all players on this client.
 */
using UnityEngine;
using Photon.Pun;

public class ErrorScreen : MonoBehaviour
{
    void OnEnable()
    {
        
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        var arr = GameObject.FindGameObjectsWithTag("FindPlayer");
        foreach (var obj in arr)
        {
            obj.GetComponent<PlayerMovement>().enabled = false;
            obj.GetComponent<Gun>().enabled = false;
            
            
        }
    }
}
