/*
 * Holds per-level state in a scene singleton: the tilemaps the character searches, the locked-door
 * registry, the key inventory, coin counts and progress saving. Awake publishes the instance and
 * hands the grid to TileCalculator before any Start runs, so doors can compute their cells in
 * their own Start. Start spawns the character chosen on the home screen and initializes it before
 * that character's Start runs. Keys are counted per type. A door opens by spending one key of its
 * type, after which it leaves the registry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace BrinoTra
{
    [System.Serializable]
    public class Key
    {
        public KEY_TYPE type;
        public int amount;
    }

    public class LevelManager : MonoBehaviour
    {
        public static LevelManager instance;

        [Header("Setup")]
        public Grid grid;
        public Tilemap platformMap;
        public Tilemap ladderMap;
        public Tilemap doorMap;
        public ParticleSystem pointer;
        
        public int intLevel;
        public int totalCoin = 0;
        public int coinGet = 0;

        [Space]
        public CharacterController[] charCollection;
        public Transform starting;

        int choosenChar;

        public List<LockDoorControl> lockDoorCollection = new List<LockDoorControl>();

        public List<Key> keyHave = new List<Key>();

        /// <summary>
        /// False after a win or loss; characters then stop reacting to input and triggers.
        /// </summary>
        public bool isPlay { get; set; }

        void Awake()
        {
            instance = this;

            TileCalculator.grid = grid;
        }

        void Start()
        {
            // The index saved by HomeManager.ChooseChar, or 0 when no character was chosen.
            choosenChar = PlayerPrefs.GetInt("Char", 0);
            var player = Instantiate(charCollection[choosenChar], starting.position, Quaternion.identity);
            player.Initialize(this);

            isPlay = true;
            AdsManager.instance.HideBanner();
        }

        public LockDoorControl GetDoor(Vector3Int gridPos)
        {
            // A linear search that returns null when no registered door sits on the cell,
            // including doors that are already open.
            LockDoorControl door = null;
            for (int i = 0; i < lockDoorCollection.Count; ++i)
            {
                if (lockDoorCollection[i].gridPos == gridPos)
                {
                    door = lockDoorCollection[i];
                    break;
                }
            }
            return door;
        }

        public bool CanOpenDoor(LockDoorControl door, bool openImmediately = false)
        {
            // With openImmediately false, this only tests for a key. When true, it spends one key
            // and removes the door, so GetDoor no longer finds it.
            bool can = false;
            for (int i = 0; i < keyHave.Count; ++i)
            {
                if (keyHave[i].type == door.type && keyHave[i].amount > 0)
                {
                    if(openImmediately) keyHave[i].amount -= 1;
                    can = true;
                    break;
                }
            }

            if (can && openImmediately)
            {
                lockDoorCollection.Remove(door);
            }

            return can;
        }

        public void GetKey(KEY_TYPE type)
        {
            // Adds to an existing entry of the same type or appends a new entry with amount 1.
            bool isNew = true;
            for (int i = 0; i < keyHave.Count; ++i)
            {
                if (keyHave[i].type == type)
                {
                    isNew = false;
                    keyHave[i].amount += 1;
                    break;
                }
            }

            if(isNew)
            {
                Key key = new Key();
                key.type = type;
                key.amount = 1;
                keyHave.Add(key);
            }            
        }

        public bool UseKey(KEY_TYPE type)
        {
            // Decrements the first entry of the type; returns false only when the type was never
            // collected.
            bool succes = false;
            for (int i = 0; i < keyHave.Count; ++i)
            {
                if (keyHave[i].type == type)
                {
                    succes = true;
                    keyHave[i].amount -= 1;
                    break;
                }
            }
            return succes;
        }

        // Update is called once per frame
        void Update()
        {
            
        }

        public void UnlockNextLevel()
        {
            // Saved under the same key that LevelButton reads.
            PlayerPrefs.SetInt("UNLOCK_LEVEL_" + (intLevel + 1), 1);
        }

        public int GetStar()
        {
            // Integer division gives 0 to 3 stars. With 3 coins, collecting 0, 1, 2 or 3 gives 0,
            // 1, 2 or 3 stars; with 4 coins, collecting 3 gives 9/4 = 2.
            return (coinGet * 3) / totalCoin;
        }

        public int NextLevel()
        {
            return intLevel + 1;
        }
    }
}
