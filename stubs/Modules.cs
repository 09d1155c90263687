// Stand-ins for the engine's UI, tilemap and scene modules (UnityEngine.UI, UnityEngine.Tilemaps,
// UnityEngine.SceneManagement) and for the TextMesh Pro and DOTween plug-ins. The text and the tween only
// hold their values; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color;
        public bool enabled = true;
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }

    public class Tilemap : Component
    {
        internal readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public bool HasTile(Vector3Int position) { return tiles.ContainsKey(position); }

        // A null tile removes the one in that cell.
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) tiles.Remove(position);
            else tiles[position] = tile;
        }
    }

    /// <summary>
    /// Covers the cells of its object's Tilemap.
    /// </summary>
    public class TilemapCollider2D : Collider2D
    {
        internal override bool Overlaps(Vector2 centre, Vector2 boxSize)
        {
            return GetComponent<Tilemap>().tiles.Keys.Any(c => Overlap(new Vector2(c.x + 0.5f, c.y + 0.5f), Vector2.one, centre, boxSize));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }

        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }

        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text;
    }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : Component
    {
        public bool isPlaying { get; private set; }

        public void DOPlay() { isPlaying = true; }
    }
}
