// Stand-in for the Unity engine's TextMesh Pro package, which can't run here: the text and input
// classes that src/ uses.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		Center
	}

	public class TMP_Text : Graphic
	{
		public string text = string.Empty;
		public bool isRightToLeftText;
		public float fontSize;
		public TextAlignmentOptions alignment;
	}

	public class TextMeshPro : TMP_Text
	{
	}

	public class TMP_InputField : MonoBehaviour
	{
		public string text = string.Empty;
	}
}
