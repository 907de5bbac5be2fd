/*
 * Builds a mesh on a unit's GameObject with one textured quad per TextureData, each quad its own
 * submesh and material, and returns each submesh's triangle indices in texture order. CreatePlane
 * appends corners to shared vertex and UV lists and offsets its indices by the vertices already
 * there. SetColor then tints every vertex and can be called again later to retint.
 */
using System.Collections.Generic;
using Service;
using UnityEngine;
using Game.CasualBundle.DataModel;

namespace Game.CasualBundle.Helper
{
    public class CasualSprite
    {
        public static List<int[]> CreateImage(BaseCasualUnit unit, TextureData[] textures)
        {
            List<int[]> rData = new List<int[]>();

            MeshFilter meshFilter = unit.Object.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                meshFilter = unit.Object.AddComponent<MeshFilter>();
            }

            Mesh mesh = meshFilter.mesh;
            // Clearing drops the previous vertices and triangles, so a rebuilt unit does not mix
            // old geometry with the new.
            mesh.Clear();

            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int[]> triangles = new List<int[]>();
            List<Material> materials = new List<Material>();

            // For Full Body
            for (int i = 0; i < textures.Length; i++)
            {
                TextureData tData = textures[i];
                Texture2D texture = tData.Image;

                Material stdMaterial = MaterialResource.Instance.CreateMaterial(unit.Object.name);

                // All quads use zero offset, so every texture is anchored at the same pivot and
                // the quads overlap.
                int[] triangle = CreatePlane(
                    new Vector2(texture.width, texture.height),
                    new Vector2(tData.PivotX, tData.PivotY),
                    tData.Height, ref vertices, ref uvs, 0, 0);

                triangles.Add(triangle);

                stdMaterial.SetTexture("_MainTex", texture);
                materials.Add(stdMaterial);

                rData.Add(triangle);
            }

            // Only the MeshFilter is added on demand; the object must already carry a
            // MeshRenderer, whose material order matches submesh order.
            MeshRenderer mMeshRenderer = unit.Object.GetComponent<MeshRenderer>();
            mMeshRenderer.materials = materials.ToArray();

            // Vertices are assigned before the triangles are set, because submesh indices must
            // refer to vertices that already exist.
            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.colors = new Color[vertices.Count];

            mesh.subMeshCount = triangles.Count;
            for (int i = 0; i < triangles.Count; i++)
            {
                mesh.SetTriangles(triangles[i], i);
            }

            mesh.RecalculateBounds();
            SetColor(unit, NormalColor);

            return rData;
        }

        private static int[] CreatePlane(Vector2 imageSize, Vector2 imageCenter, int imageHeight,
            ref List<Vector3> vertices, ref List<Vector2> uvs, float offsetX, float offsetY)
        {
            // Index of this quad's first vertex in the shared list; for the second texture it is
            // 4, giving triangles 4,5,6 and 4,6,7.
            int offsetVertices = vertices.Count;

            float ofsX = offsetX;
            float ofsY = offsetY;

            // Corners run top-left, top-right, bottom-right, bottom-left in pixels around the
            // pivot, raised by imageHeight*16. A 64x32 image with pivot (32,32) and height 1 spans
            // x -32..32 and y 16..48.
            vertices.Add(new Vector3(-imageCenter.x + ofsX, imageCenter.y + (imageHeight * 16) + ofsY));
            vertices.Add(new Vector3((imageSize.x - imageCenter.x) + ofsX, imageCenter.y + (imageHeight * 16) + ofsY));
            vertices.Add(new Vector3((imageSize.x - imageCenter.x) + ofsX, -imageSize.y + imageCenter.y + (imageHeight * 16) + ofsY));
            vertices.Add(new Vector3(-imageCenter.x + ofsX, -imageSize.y + imageCenter.y + (imageHeight * 16) + ofsY));

            uvs.Add(new Vector2(0, 1));
            uvs.Add(new Vector2(1, 1));
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(0, 0));

            List<int> triangles = new List<int>();
            triangles.Add(0 + offsetVertices);
            triangles.Add(1 + offsetVertices);
            triangles.Add(2 + offsetVertices);
            triangles.Add(0 + offsetVertices);
            triangles.Add(2 + offsetVertices);
            triangles.Add(3 + offsetVertices);

            return triangles.ToArray();

        }

        public static Color NormalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        public static Color PreviewColor = new Color(1.0f, 1.0f, 1.0f, 0.45f);
        public static Color SelectColor = new Color(1.0f, 0.5f, 0.5f, 1.0f);
        /// <summary>
        /// Expects a MeshFilter, such as the one CreateImage leaves; every vertex gets the same
        /// color, and an empty mesh gets an empty array.
        /// </summary>
        public static void SetColor(BaseCasualUnit unit, Color mColor)
        {
            Mesh mesh = unit.Object.GetComponent<MeshFilter>().mesh;

            Color[] colors = new Color[mesh.vertexCount];
            for (int i = 0; i < mesh.vertexCount; i++)
            {
                colors[i] = mColor;
            }

            mesh.colors = colors;
        }
    }
}
