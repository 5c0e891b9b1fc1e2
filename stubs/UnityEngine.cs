// Stand-in for the game's API (engine part): only what the mod calls, drawn into the host's text frame.
using Verse;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero => new Vector2(0f, 0f);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin
        {
            get => x;
            set { width += x - value; x = value; }
        }

        public float yMin
        {
            get => y;
            set { height += y - value; y = value; }
        }

        public Vector2 position => new Vector2(x, y);

        public Vector2 size
        {
            get => new Vector2(width, height);
            set { width = value.x; height = value.y; }
        }

        public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
    }

    public enum TextAnchor
    {
        UpperLeft,
        MiddleLeft
    }

    public class Texture2D
    {
        public string name;
        public int width, height;

        public Texture2D(string name, int width, int height)
        {
            this.name = name;
            this.width = width;
            this.height = height;
        }
    }

    public static class GUI
    {
        /// <summary>
        /// Only offsets later rects by the group's position; unlike Unity, nothing drawn outside
        /// the group is clipped.
        /// </summary>
        public static void BeginGroup(Rect rect) => Frame.Push(rect.position);

        public static void EndGroup() => Frame.Pop();

        public static void DrawTexture(Rect rect, Texture2D tex) => Frame.Print("texture", rect, tex.name);
    }

    public static class Input
    {
        /// <summary>
        /// Only button 0 can read as down here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Frame.mouseDown;
    }
}
