/*
 * Fills the resolution and quality dropdowns from Screen and QualitySettings, syncs the fullscreen
 * toggle, and applies each change as soon as a control changes. Dropdown indices map straight onto
 * the resolutions list and QualitySettings.names, because the options are added in that order. It
 * also toggles detail on a terrain found by name, and it quits after disconnecting from Photon.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Photon.Pun;
public class settings : MonoBehaviour
{
    
    private List<Resolution> resolutions = new List<Resolution>();
    public TMP_Dropdown resolutionDropdown;
    public Toggle fullscreenToggle;
    public TMP_Dropdown qualityDropdown;
    Terrain Yer;
    void Start()
    {
        PopulateResolutionDropdown();
        PopulateQualityDropdown();

        fullscreenToggle.isOn = Screen.fullScreen;

        // The listeners ignore the passed value and read the control again, which holds the same
        // value.
        resolutionDropdown.onValueChanged.AddListener(a => OnResolutionChange(resolutionDropdown.value));
        fullscreenToggle.onValueChanged.AddListener(a => OnFullscreenToggle(fullscreenToggle.isOn));
        qualityDropdown.onValueChanged.AddListener(a => OnQualityChange(qualityDropdown.value));

        // Needs an object named MapTerrain with a Terrain component; CimAcKapa depends on Yer
        // being set here.
        Yer=GameObject.Find("MapTerrain").GetComponent<Terrain>();
        
    }
    public void CimAcKapa()
    {
        // Only an exact 0 turns detail back on to 1; any other density, such as 0.5, becomes 0.
        if (Yer.detailObjectDensity==0){
            Yer.detailObjectDensity=1;
        }
        else{
            Yer.detailObjectDensity=0;
        }
    }
    void PopulateResolutionDropdown()
    {
        resolutions.AddRange(Screen.resolutions);
        resolutionDropdown.ClearOptions();

        var options = new List<string>();
        foreach (var resolution in resolutions)
        {
            options.Add(resolution.width + " x " + resolution.height + " @ " + resolution.refreshRate + "Hz");
        }
        resolutionDropdown.AddOptions(options);

        // Matches width and height only, so the first entry of that size wins whatever its refresh
        // rate.
        var currentResolutionIndex = resolutions.FindIndex(res => res.width == Screen.currentResolution.width && res.height == Screen.currentResolution.height);
        resolutionDropdown.value = currentResolutionIndex;
        resolutionDropdown.RefreshShownValue();
    }

    void PopulateQualityDropdown()
    {
        var options = QualitySettings.names;
        qualityDropdown.ClearOptions();

        var optionsList = new List<string>(options);

        qualityDropdown.AddOptions(optionsList);

        qualityDropdown.value = QualitySettings.GetQualityLevel();
        qualityDropdown.RefreshShownValue();
    }

    void OnResolutionChange(int index)
    {
        var selectedResolution = resolutions[index];
        // Keeps the current fullscreen state and changes only the size.
        Screen.SetResolution(selectedResolution.width, selectedResolution.height, Screen.fullScreen);
    }

    void OnFullscreenToggle(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
    }

    void OnQualityChange(int index)
    {
        QualitySettings.SetQualityLevel(index);
    }
    public void QuitGame()
    {
        // Disconnects first so the Photon connection closes before the application exits.
        PhotonNetwork.Disconnect();
        Application.Quit();
    }

}
