// Stand-in for TextMesh Pro's TextMeshPro component: keeps the text, colour and font it is given
// and draws nothing; its MeshRenderer gives it bounds.
using UnityEngine;

namespace TMPro
{
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : MonoBehaviour
    {
        string currentText = "";
        Color currentColor = Color.white;
        TMP_FontAsset currentFont;

        public string text { get => currentText; set => currentText = value; }
        public Color color { get => currentColor; set => currentColor = value; }
        public TMP_FontAsset font { get => currentFont; set => currentFont = value; }

        /// <summary>Applies the font set: nothing to do here, as nothing is drawn.</summary>
        public void UpdateFontAsset()
        {
        }
    }
}
