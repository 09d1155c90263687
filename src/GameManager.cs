/*
 * A persistent singleton for app-wide settings and services: the first instance survives scene
 * loads, and later copies destroy themselves. It holds the music source and the SFX mute flag,
 * both restored from and saved to PlayerPrefs with 1 meaning muted. It also opens the app's store
 * page, shows a native share sheet and offers static scene loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public AudioSource BGM;
    public bool muteSFX;

    public string shareText = "Try this fun games";

    void Start()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            // Missing keys read as 0, so sound starts unmuted.
            BGM.mute = PlayerPrefs.GetInt("BGM", 0) == 1;
            muteSFX = PlayerPrefs.GetInt("SFX", 0) == 1;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void MuteBGM()
    {
        BGM.mute = !BGM.mute;
        PlayerPrefs.SetInt("BGM", BGM.mute ? 1 : 0);
    }

    public void MuteSFX()
    {
        muteSFX = !muteSFX;
        PlayerPrefs.SetInt("SFX", muteSFX ? 1 : 0);
    }

    public void RateGame()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    public void Share()
    {
        ShareSheet shareSheet = new ShareSheet();
        shareSheet.Text = shareText;
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(shareSheet, null);
    }

    public static void ChangeScene(int index)
    {
        SceneManager.LoadScene(index);
    }

    public static void ChangeScene(string scene)
    {
        SceneManager.LoadScene(scene);
    }

    public static void Restart()
    {
        // Reloads the current scene by name.
        ChangeScene(SceneManager.GetActiveScene().name);
    }
    
    void Update()
    {
        
    }
}
