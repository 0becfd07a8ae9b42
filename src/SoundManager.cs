/*
 * Passes the given value unscaled to the mixer's exposed "volume" parameter.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class SoundManager : MonoBehaviour{
public AudioMixer mixer;
public void SetVolume (float volume){
mixer.SetFloat("volume", volume);
}
}
