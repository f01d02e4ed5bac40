// Stand-in for the Unity engine's TextMeshPro package (TMPro): text components kept as records of
// what was set.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36;
        public bool enableCulling;
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
