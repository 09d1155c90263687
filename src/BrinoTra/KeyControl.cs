/*
 * Collects a key on any trigger contact. It adds one key of its type to LevelManager's inventory,
 * shows its two-layer icon tinted with render2's color, plays an effect and hides itself.
 */
using UnityEngine;

namespace BrinoTra
{
    public class KeyControl : MonoBehaviour
    {
        public KEY_TYPE type;
        public ParticleSystem particleGet;
        public SpriteRenderer render1;
        public SpriteRenderer render2;

        void OnTriggerEnter2D(Collider2D other)
        {
            LevelManager.instance.GetKey(type);

            UIManager.instance.GetItem(type, render1.sprite, render2.sprite, render2.color);
            particleGet.transform.parent = transform.parent;
            particleGet.Play();
            particleGet.GetComponent<AudioSource>().Play();
            gameObject.SetActive(false);
        }
    }
}
