/*
 * A locked door that registers its grid cell with LevelManager in Start and opens when touched
 * while a matching key is held. Opening spends the key, removes the door from the registry, hides
 * the lock visual and the UI key icon, and plays a sound. After that, isLocked makes later
 * contacts do nothing.
 */
using UnityEngine;

namespace BrinoTra
{
    public class LockDoorControl : MonoBehaviour
    {
        public KEY_TYPE type;
        public Vector3Int gridPos;

        public GameObject locked;
        public bool isLocked = true;

        // Start is called before the first frame update
        void Start()
        {
            gridPos = TileCalculator.grid.WorldToCell(transform.position);
            LevelManager.instance.lockDoorCollection.Add(this);
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (isLocked)
            {
                if (LevelManager.instance.CanOpenDoor(this, true))
                {
                    Debug.Log("Unlock " + gridPos);
                    locked.gameObject.SetActive(false);
                    UIManager.instance.UseItem(type);                    
                    isLocked = false;

                    GetComponent<AudioSource>().Play();
                }
            }
        }
    }
}
