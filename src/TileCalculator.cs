/*
 * Snaps a world position to its grid cell's center; the two-argument form stores the grid for
 * later one-argument calls.
 */
using UnityEngine;

public class TileCalculator : MonoBehaviour
{
    public static Grid grid;

    public TileCalculator()
    {

    }

    public static Vector3 SnapWorldPosition(Grid g, Vector3 worldPos)
    {
        grid = g;
        return SnapWorldPosition(worldPos);
	}

    public static Vector3 SnapWorldPosition(Vector3 worldPos)
    {
        return grid.GetCellCenterWorld(grid.WorldToCell(worldPos));
    }
}
