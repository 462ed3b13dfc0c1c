/*
 * Creates NumberOfNPC yellow "@" text objects, all stacked at the world origin, once in Start,
 * using TextMeshPro when SpawnType is 0 and the built-in TextMesh otherwise.
 */
using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        /// <summary>
        /// Any value other than 0 selects the TextMesh branch, not just 1.
        /// </summary>
        public int SpawnType; // 0 = TMPro , 1 = TextMesh
        public Font TheFont;
        public int NumberOfNPC = 12;

        void Awake()
        {

        }
        // Use this for initialization
        void Start()
        {
            // A NumberOfNPC of zero or less spawns nothing.
            for (int i = 0; i < NumberOfNPC; i++)
            {
                // Text Mesh Pro Implementation
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro m_textMeshPro = go.AddComponent<TextMeshPro>();
                    m_textMeshPro.alignment = TextAlignmentOptions.Center;
                    m_textMeshPro.fontSize = 96;
                    m_textMeshPro.text = "@";
                    m_textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh m_textMesh = go.AddComponent<TextMesh>();
                    // TheFont must be assigned for this branch, since both its material and the
                    // font itself are read here.
                    m_textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    m_textMesh.font = TheFont;
                    m_textMesh.anchor = TextAnchor.MiddleCenter;
                    m_textMesh.fontSize = 96;
                    m_textMesh.color = new Color32(255, 255, 0, 255);
                    m_textMesh.text = "@";
                }
            }
        }
    }
}
