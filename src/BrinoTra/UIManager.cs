/*
 * The scene-singleton controller for the level's HUD and end screens. Pickups add icons to a
 * pooled list, and spent keys hide one. LosePop and WinPop end play by clearing
 * LevelManager.isPlay, play a clip and show their panel after 1.5 seconds of scaled time. WinPop
 * also saves the next level as unlocked and plays one star animation per earned star. Pause stops
 * time, and ChangeScene and Restart resume it first.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace BrinoTra
{
    public class UIManager : MonoBehaviour
    {
        public static UIManager instance;

        [Header("Top UI")]
        public TMP_Text txtLevel;
        public UIItem prefabCollection;
        public GameObject pausePop;
        
        [Header("End UI")]
        public GameObject winPop;
        public GameObject losePop;
        public DOTweenAnimation[] animStar;

        [Header("SFX")]
        public AudioClip clipWin;
        public AudioClip clipLose;

        public TMP_Text txtInfo;

        protected AudioSource audio;
        /// <summary>
        /// A pool of icons; GetItem reuses the hidden ones.
        /// </summary>
        private List<UIItem> listCollection = new List<UIItem>();

        void Awake()
        {
            instance = this;
            audio = GetComponent<AudioSource>();
        }

        // Start is called before the first frame update
        void Start()
        {
            txtLevel.text = LevelManager.instance.intLevel.ToString();
        }

        public void GetItem(KEY_TYPE t, Sprite spr1, Sprite spr2 = null, Color? clr2 = null)
        {
            // Reuses the first inactive icon; otherwise it clones the template into the same
            // parent so it lines up with the others.
            UIItem item = null;
            for(int i = 0; i < listCollection.Count; ++i)
            {
                if (!listCollection[i].gameObject.activeInHierarchy)
                {
                    item = listCollection[i];
                    break;
                }
            }

            if(!item)
            {
                item = Instantiate(prefabCollection, prefabCollection.transform.parent);
            }

            item.Init(t, spr1, spr2, clr2);
            item.gameObject.SetActive(true);
            listCollection.Add(item);
        }

        /// <summary>
        /// Hides only the first shown item of the given type, which matches spending one key.
        /// </summary>
        public void UseItem(KEY_TYPE t)
        {
            for (int i = 0; i < listCollection.Count; ++i)
            {
                if (listCollection[i].type == t && listCollection[i].gameObject.activeInHierarchy)
                {
                    listCollection[i].gameObject.SetActive(false);
                    break;
                }
            }
        }

        public void LosePop()
        {
            // Clearing isPlay stops character input and movement at once.
            LevelManager.instance.isPlay = false;
            audio.clip = clipLose;
            audio.Play();
            // Invoke runs on scaled time, so the panel waits while the game is paused.
            Invoke("DelayLose", 1.5f);
            AdsManager.instance.ShowInterstitialOnDeath();
        }

        void DelayLose()
        {
            losePop.SetActive(true);
        }

        public void WinPop()
        {
            LevelManager.instance.isPlay = false;
            audio.clip = clipWin;
            audio.Play();
            LevelManager.instance.UnlockNextLevel();
            Invoke("DelayWin", 1.5f);
            AdsManager.instance.ShowInterstitial();
        }

        void DelayWin()
        {
            winPop.SetActive(true);
            // GetStar returns 0 to 3, and that many star animations play in order.
            for (int i = 0; i < LevelManager.instance.GetStar(); i++)
            {
                animStar[i].DOPlay();
            }
        }

        public void ShowInfo(string info)
        {
            // Cancelling the pending hide gives each new message its full 2 seconds; switching the
            // object off and on re-runs its enable.
            CancelInvoke("HideInfo");
            txtInfo.gameObject.SetActive(false);
            txtInfo.text = info;
            txtInfo.gameObject.SetActive(true);
            Invoke("HideInfo", 2f);
        }

        void HideInfo()
        {
            txtInfo.gameObject.SetActive(false);
        }

        public void Pause()
        {
            Time.timeScale = 0;
            pausePop.SetActive(true);
        }

        public void Resume()
        {
            Time.timeScale = 1;
            pausePop.SetActive(false);
        }

        public void NextLevel()
        {
            GameManager.ChangeScene("Level " + LevelManager.instance.NextLevel());
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void ChangeScene(int index)
        {
            // Time.timeScale persists across scene loads, so it is reset before leaving a paused
            // level.
            Resume();
            GameManager.ChangeScene(index);
        }

        public void ChangeScene(string scene)
        {            
            Resume();
            GameManager.ChangeScene(scene);
        }

        public void Restart()
        {            
            Resume();
            GameManager.Restart();
        }
    }
}
