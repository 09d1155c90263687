/*
 * A home-screen button for one level. Initialize names it, shows its number and reads its saved
 * lock flag. ClickMe loads the scene named after that level, after an interstitial ad and a click
 * sound, and does nothing while the level is locked.
 */
using UnityEngine;
using TMPro;

namespace BrinoTra
{
    public class LevelButton : MonoBehaviour
    {
        public TMP_Text txtLevel;
        public GameObject imgLock;

        int intLevel;
        bool isLock;
        // Start is called before the first frame update
        void Start()
        {

        }

        public void Initialize(int lv)
        {
            name = lv.ToString();
            intLevel = lv;
            txtLevel.text = intLevel.ToString();
            // A level with no saved flag counts as locked.
            isLock = PlayerPrefs.GetInt("UNLOCK_LEVEL_" + intLevel, 0) == 0;
            imgLock.SetActive(isLock);
        }

        public void ClickMe()
        {
            if (isLock) return;

            AdsManager.instance.ShowInterstitial();
            HomeManager.instance.PlayClick();
            HomeManager.instance.ChangeScene("Level " + intLevel);
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
