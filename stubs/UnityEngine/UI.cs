// Stand-in for Unity's UI package (UnityEngine.UI): the fields that the game and its start use.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Component
    {
        public Image image;
        public UnityEvent onClick = new();
    }

    public class GridLayoutGroup : Component
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Constraint constraint;
        public int constraintCount;
    }
}
