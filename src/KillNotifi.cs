using UnityEngine;
using TMPro;

public class KillNotifi : MonoBehaviour
{
    public TMP_Text Killer;
    public TMP_Text Dead;
}
