// Stand-in for Unity's UI package: the components the game's scripts set.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
        public FontStyle fontStyle;
        public TextAnchor alignment;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Scrollbar : MonoBehaviour
    {
        public float value;
    }

    // Places its children in rows by sibling order each frame.
    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public int constraintCount = 1;

        void Update()
        {
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).localPosition = new Vector3(i % constraintCount * cellSize.x, -(i / constraintCount) * cellSize.y);
        }
    }
}
