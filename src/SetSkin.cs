/*
 * Gives three renderers a random skin material on start and rerolls them when C is pressed.
 */
using UnityEngine;

public class SetSkin : MonoBehaviour
{
    public Material[] Skins;
    public Renderer[] Parts;
    [Range(0, 22)]
    public int[] skinId;


    public void Start()
    {
        for(int i =0; i < 3; i++)
        {
            // Integer Random.Range excludes its maximum, so ids run 1 to 21 and Skins needs at
            // least 22 entries.
            skinId[i] = Random.Range(1, 22);
            Parts[i].material = Skins[skinId[i]];
        }
        
    }


    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            Start();
        }
    }
}
