/*
 * A home-screen controller held as a scene singleton. It forwards button actions to the persistent
 * GameManager, plays click sounds, requests the banner ad and slides the level list. Awake marks
 * level 1 and stage 1 as unlocked on every load, so level 1 is open from the first launch.
 * MoveContent animates the level list's anchored position and replaces any slide already in
 * progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BrinoTra
{
    public class HomeManager : MonoBehaviour
    {
        public static HomeManager instance;

        public RectTransform levelContent;
        public AudioSource audio;
        public AudioClip clipClick;

        IEnumerator moveIEnumerator;

        void Awake()
        {
            instance = this;
            audio = GetComponent<AudioSource>();

            PlayerPrefs.SetInt("UNLOCK_LEVEL_1", 1);
            PlayerPrefs.SetInt("UNLOCK_STAGE_LEVEL_1", 1);
        }

        // Start is called before the first frame update
        void Start()
        {
            Initialize();
            // Reads GameManager's saved SFX mute so that UI clicks follow the setting.
            audio.mute = GameManager.instance.muteSFX;
        }

        public void Debuged(string log)
        {
            Debug.Log(log);
        }

        void Initialize()
        {
            AdsManager.instance.RequestBanner();
        }

        public void PlayClick()
        {
            audio.PlayOneShot(clipClick);
        }

        public void ChooseChar(int chosen)
        {
            PlayerPrefs.SetInt("Char", chosen);
        }

        public void Rate()
        {
            GameManager.instance.RateGame();
        }

        public void MuteSFX()
        {
            GameManager.instance.MuteSFX();
            // Re-read after toggling so this scene's source follows the new value.
            audio.mute = GameManager.instance.muteSFX;
        }

        public void MuteBGM()
        {
            GameManager.instance.MuteBGM();
        }

        public void Share()
        {
            GameManager.instance.Share();
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void MoveContent(float target)
        {
            // Stopping the old slide keeps two coroutines from pulling the list toward different
            // targets.
            if (moveIEnumerator != null)
                StopCoroutine(moveIEnumerator);

            moveIEnumerator = MoveContentToTarget(target);
            StartCoroutine(moveIEnumerator);
        }

        IEnumerator MoveContentToTarget(float targetY)
        {
            var target = new Vector2(0, targetY);
            bool move = true;
            while (move)
            {
                // Moves at 1000 units per second and also pins x to 0.
                levelContent.anchoredPosition = Vector2.MoveTowards(levelContent.anchoredPosition, target, 1000 * Time.deltaTime);
                yield return null;
                // Stops only on an exact match, which MoveTowards reaches once the list is within
                // one frame's step.
                if (levelContent.anchoredPosition - target == Vector2.zero) move = false;
            }
        }

        public void ChangeScene(int index)
        {
            GameManager.ChangeScene(index);
        }

        public void ChangeScene(string scene)
        {
            GameManager.ChangeScene(scene);
        }

        public void ExitGame()
        {
            Application.Quit();
        }
    }
}
