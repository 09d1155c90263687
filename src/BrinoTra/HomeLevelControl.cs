/*
 * Drives one stage panel on the home screen. It shows the lock overlay from saved progress and
 * numbers its level buttons consecutively from startLevel. UnlockLevel starts a rewarded ad and,
 * if the ad closes with a reward, saves the stage and its first level as unlocked and hides the
 * overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BrinoTra
{
    public class HomeLevelControl : MonoBehaviour
    {
        public GameObject objLock;
        public LevelButton[] level;
        public int stageLevel = 1;
        public int startLevel = 1;
        public bool isLock = true;

        // Start is called before the first frame update
        void Start()
        {
            // A missing key reads as 0, which means locked.
            isLock = PlayerPrefs.GetInt("UNLOCK_STAGE_LEVEL_" + stageLevel, 0) == 0;
            objLock.SetActive(isLock);

            for (int i = 0; i < level.Length; i++)
            {
                // Example: with startLevel 6, buttons 0, 1 and 2 get levels 6, 7 and 8.
                level[i].Initialize(startLevel + i);
            }
        }

        public void UnlockLevel()
        {
            if (AdsManager.instance.ShowReward())
                StartCoroutine(WaitForAds());
        }

        IEnumerator WaitForAds()
        {
            // Waits for the end of the frame, then polls each frame until the ad is no longer
            // showing.
            yield return new WaitForEndOfFrame();

            while (AdsManager.instance.rewardInShow) yield return null;
            if (AdsManager.instance.rewardGet)
            {
                PlayerPrefs.SetInt("UNLOCK_STAGE_LEVEL_" + stageLevel, 1);
                PlayerPrefs.SetInt("UNLOCK_LEVEL_" + startLevel, 1);
                isLock = false;
                objLock.SetActive(isLock);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
