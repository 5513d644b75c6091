// Stand-in for Unity's UnityEngine.UI.Text (the engine is not available here): a uGUI text component holding its text.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Color color = Color.black;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
    }
}
