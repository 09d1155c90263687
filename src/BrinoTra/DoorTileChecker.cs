using UnityEngine;
using UnityEngine.Tilemaps;

namespace BrinoTra
{
    /// <summary>
    /// Clears a door tile from this tilemap when something enters a cell that has no locked door
    /// left in LevelManager's list.
    /// </summary>
    public class DoorTileChecker : MonoBehaviour
    {
        Grid grid;
        Tilemap map;

        // Start is called before the first frame update
        void Start()
        {
            grid = GetComponentInParent<Grid>();
            map = GetComponent<Tilemap>();
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // The collider's position is snapped before conversion so it maps to the intended
            // cell.
            Vector3Int gridPos = grid.WorldToCell(TileCalculator.SnapWorldPosition(other.transform.position));

            if(!LevelManager.instance.GetDoor(gridPos))
            {
                map.SetTile(gridPos, null);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
