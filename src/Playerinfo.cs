/*
 * Holds two TextMeshPro label references set from outside; it has no logic.
 */
using UnityEngine;
using TMPro;


public class Playerinfo : MonoBehaviour
{
    public TMP_Text PlayerName;
    public TMP_Text KillTXT;
}
