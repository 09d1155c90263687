/*
 * One inventory icon in the level's UI. Init sets its key type and main sprite, and shows a second
 * tinted layer only when a second sprite is given, so coins show a single image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrinoTra
{
    public class UIItem : MonoBehaviour
    {
        public KEY_TYPE type;
        public Image image1;
        public Image image2;
        
        void Start()
        {
            
        }

        public void Init(KEY_TYPE t, Sprite spr1, Sprite spr2 = null, Color? clr2 = null)
        {
            type = t;
            image1.sprite = spr1;
            if (spr2)
            {
                image2.sprite = spr2;
                image2.enabled = true;
                // Without a color, the image keeps its previous tint.
                if (clr2.HasValue) image2.color = clr2.Value;
            }
            else
            {
                image2.enabled = false;
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
