// Stands in for Unity's UnityEngine.UI graphics (Graphic, Image, Text) and mesh effects
// (BaseMeshEffect, VertexHelper, UIVertex). Nothing is drawn: components hold their values, and a
// graphic whose look changed rebuilds its vertices in LateUpdate (where Unity's canvas rebuild
// runs) and passes them to the IMeshModifier components on its GameObject. Text lays out one quad
// per character, each fontSize wide, left to right.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> stream = new List<UIVertex>();

        /// <summary>Adds a quad (corners clockwise from top-left) as two triangles.</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            stream.Add(verts[0]); stream.Add(verts[1]); stream.Add(verts[2]);
            stream.Add(verts[2]); stream.Add(verts[3]); stream.Add(verts[0]);
        }

        public void Clear() { stream.Clear(); }

        /// <summary>Fills output with the triangle list, six vertices per quad.</summary>
        public void GetUIVertexStream(List<UIVertex> output)
        {
            output.Clear();
            output.AddRange(stream);
        }
    }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper vh);
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public bool raycastTarget = true;
        bool verticesDirty = true;

        public Color color
        {
            get { return m_Color; }
            // Marks the vertices dirty even when the colour is unchanged; Unity's Graphic skips
            // the rebuild for an equal colour.
            set { m_Color = value; SetVerticesDirty(); }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public void SetVerticesDirty() { verticesDirty = true; }

        protected override void OnEnable() { SetVerticesDirty(); }

        /// <summary>
        /// Produces no vertices, and Image does not override it, so an Image's mesh is empty here;
        /// Unity's Graphic fills its rect with one quad and Image builds a sprite mesh.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }

        protected virtual void LateUpdate()
        {
            if (!verticesDirty)
            {
                return;
            }
            verticesDirty = false;
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var modifier in GetComponents<IMeshModifier>())
            {
                var behaviour = modifier as Behaviour;
                if (behaviour == null || behaviour.enabled)
                {
                    modifier.ModifyMesh(vh);
                }
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public bool preserveAspect;
        float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; SetVerticesDirty(); }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; SetVerticesDirty(); }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            float size = m_FontSize;
            var quad = new UIVertex[4];
            for (int i = 0; i < m_Text.Length; i++)
            {
                float x = i * size;
                quad[0].position = new Vector3(x, size, 0);
                quad[1].position = new Vector3(x + size, size, 0);
                quad[2].position = new Vector3(x + size, 0, 0);
                quad[3].position = new Vector3(x, 0, 0);
                vh.AddUIVertexQuad(quad);
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }

        protected override void OnEnable() { MarkDirty(); }
        protected override void OnDisable() { MarkDirty(); }

        void MarkDirty()
        {
            var g = graphic;
            if (g != null)
            {
                g.SetVerticesDirty();
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }

    public static class DefaultControls
    {
        public struct Resources
        {
        }

        public static GameObject CreateImage(Resources resources)
        {
            return new GameObject("Image", typeof(Image));
        }
    }
}
