/*
 * Runs one timed shooting session. Interact reads data.json and checks its ticketId with the
 * server, then starts the first target and the per-second clock. Each SRTarget calls SpawnSoldiers
 * for the next target when its time runs out. Once score equals SoldiersCount, the clock stops and
 * Upload posts the results with the token from the first reply. Update keeps the on-screen
 * counters in step with score and shootedAmmo, which this class only reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.Networking;
using System.IO;
using System;
using Photon.Pun;
public class ShootingRange : MonoBehaviour, IInteractible
{
    [SerializeField] GameObject Target;
    [SerializeField] int SoldiersCount;
    public bool TrainStarted;
    [SerializeField] TMP_Text ScoreTXT;
    [SerializeField] TMP_Text ScoreTXT2;
    [SerializeField] TMP_Text TimeTXT;
    [SerializeField] TMP_Text TimeTXT2;
    [SerializeField] TMP_Text errorTXT;
    [SerializeField] TMP_Text shottedAmmoTXT;
    [SerializeField] TMP_Text shottedAmmoTXT2;
    [SerializeField] float SoldiersSpawnTime;
    [SerializeField] GameObject ErrorUI;
    public ProjectedInt32Value score=new ProjectedInt32Value(0);
    public ProjectedInt32Value time=new ProjectedInt32Value(0);
    public ProjectedInt32Value shootedAmmo=new ProjectedInt32Value(0);
    JsonInfo data;
    FirstData first;
    string previousScore;
    string previousShooted;
    /// <summary>
    /// Call once only: each call starts its own one-second Invoke chain, and it runs until
    /// CancelInvoke in SpawnSoldiers.
    /// </summary>
    public void TimeLoop()
    {
        time.SetValue(time.GetValue()+1);
        TimeTXT.text=time.GetValue().ToString();
        Invoke("TimeLoop",1);
    }
    public void Interact()
    {
        // Disabling the collider first keeps a second Interact from starting another session while
        // the request is pending.
        gameObject.GetComponent<MeshCollider>().enabled=false;
        StartCoroutine(StartGame());
    }
    IEnumerator StartGame()
    {
        // Without data.json in Application.dataPath, the session never starts and only the error
        // panel shows.
        string path = Path.Combine(Application.dataPath, "data.json");
        if (File.Exists(path))
        {
            string json=File.ReadAllText(path);
            data = JsonUtility.FromJson<JsonInfo>(json);
            WWWForm form = new WWWForm();
            Debug.Log(data.ticketId);
            form.AddField("ticketId", data.ticketId);
            using (UnityWebRequest www = UnityWebRequest.Post("https://api.shootingrange.example/api/game/training/"+data.ticketId, form))
            {
                yield return www.SendWebRequest();
                Debug.Log(www.result);
                if (www.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log(www.error);
                    ErrorUI.SetActive(true);
                    errorTXT.text = "The ticket you are using is invalid or has already been used! Please try again";
                }
                else
                {
                    // The ok flag in the reply decides whether play starts, and the token kept in
                    // first is later sent as the Upload Authorization header.
                    first=JsonUtility.FromJson<FirstData>(www.downloadHandler.text);
                    if(first.ok==true)
                    {
                        SpawnSoldiers();
                        TimeLoop();
                        Debug.Log("Shooting Range Starts!");
                        TrainStarted=true;
                        gameObject.GetComponent<MeshRenderer>().enabled=false;
                    }
                    else
                    {
                        ErrorUI.SetActive(true);
                        errorTXT.text = "The ticket you are using is invalid or has already been used! Please try again.\r\n";
                    }
                }
            }
        }
        else
        {
            ErrorUI.SetActive(true);
            errorTXT.text = "Some Files Are Missing Please Verify the Game\r\n";
        }   
    }
    public void SpawnSoldiers()
    {
        // Targets appear at y -4, below the rest height SRTarget rises to, at a random x within
        // 5.02 of zero and a z between -20.58 and -7.58.
        GameObject soldier =Instantiate(Target,new Vector3(UnityEngine.Random.Range(-5.02f,5.02f),-4,UnityEngine.Random.Range(-20.57699f,-7.57699f)),Quaternion.Euler(-90.0f,0,-180f));
        soldier.GetComponent<SRTarget>().SR=this;
        // Checked after Instantiate: for example, with SoldiersCount 10, the call made once score
        // is 10 removes the new target and ends the session.
        if(score.GetValue()==SoldiersCount)
        {
            Destroy(soldier);
            CancelInvoke("TimeLoop");
            StartCoroutine(Upload());
        }
        Debug.Log("All Units Spawned Game Closes");
    }
    public void Quit()
    {
        Application.Quit();
    }
    IEnumerator Upload()
    {
        WWWForm form = new WWWForm();
        // The form carries the hit count, ammo spent, data.ticketId and the elapsed seconds from
        // time.
        form.AddField("hitTargetCount", score.GetValue());
        form.AddField("spentAmmo", shootedAmmo.GetValue());
        form.AddField("ticketId", data.ticketId);
        form.AddField("endTime", time.GetValue());
        using (UnityWebRequest www = UnityWebRequest.Post("https://api.shootingrange.example/api/game/training", form))
        {
            www.SetRequestHeader("Authorization","Bearer "+first.token);
            yield return www.SendWebRequest();
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
                ErrorUI.SetActive(true);
                errorTXT.text = "There is a problem connecting to the server";
            }
            else
            {
                // On success the error panel serves as the results screen, with its message
                // cleared.
                ErrorUI.SetActive(true);
                errorTXT.text = "";
                ScoreTXT2.text = "Your Score:"+score.GetValue().ToString();
                shottedAmmoTXT2.text="Spended Ammo:"+shootedAmmo.GetValue();
                TimeTXT2.text="Time Spent:"+time.GetValue();
            } 
            Debug.Log(www.downloadHandler.text);
        }
    }
    // Update is called once per frame
    void Update()
    {
        // The comparison runs before the text is rewritten, so the animation fires one frame after
        // a value changes. It also fires once on the first frame, because the previous strings
        // start as null.
        if(ScoreTXT.text!=previousScore)
        {
            ScoreTXT.GetComponent<Animator>().SetTrigger("scored");
            previousScore=ScoreTXT.text;
        }
        if(shottedAmmoTXT.text!=previousShooted)
        {
            shottedAmmoTXT.GetComponent<Animator>().SetTrigger("scored");
            previousShooted=shottedAmmoTXT.text;
        }
        ScoreTXT.text=score.GetValue().ToString();
        shottedAmmoTXT.text=shootedAmmo.GetValue().ToString();
    }
}
[Serializable]
public class FirstData
{
    /// <summary>
    /// JsonUtility fills these from the check reply, so field names must match its JSON keys.
    /// </summary>
    public bool ok;
    public string data;
    public string token;
}
