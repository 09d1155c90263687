/*
 * Registers a coin pickup on any trigger contact. It adds to LevelManager's coin count, which sets
 * the star rating, then shows a coin icon, plays a pickup effect and hides the coin.
 */
using UnityEngine;

namespace BrinoTra
{
    public class CoinControl : MonoBehaviour
    {
        public ParticleSystem particleGet;

        KEY_TYPE type;
        SpriteRenderer render;

        // Start is called before the first frame update
        void Start()
        {
            render = GetComponent<SpriteRenderer>();
            type = KEY_TYPE.COIN;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            LevelManager.instance.coinGet++;

            UIManager.instance.GetItem(type, render.sprite);
            // Detached first so that the effect keeps playing after the coin is deactivated.
            particleGet.transform.parent = transform.parent;
            particleGet.Play();
            particleGet.GetComponent<AudioSource>().Play();
            gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
