/*
 * Builds a static quad mesh for a map unit from the first frame of the map texture atlas named
 * after the unit. The atlas is looked up through MapResource. The mesh and its UVs come from that
 * first frame, and the renderer uses the atlas material. All frame rectangles and the frame rate
 * are stored and exposed for use elsewhere.
 */
using UnityEngine;

using BaseGame;

using Game.GameBundle.Map;

namespace Game.GameBundle.DataModel.Unit
{
    public class BaseUnitSprite : BaseUnit
    {
        private string mAtlasName;
        private bool mIsMasterMesh;
        private int mFrameRate;
        private Rect[] mFrames;

        public BaseUnitSprite(string name, UnitType type, int id, int frameRate)
            : base(name, type, id)
        {
            // The unit name is also the atlas name, so it must match an atlas that MapResource
            // knows.
            mAtlasName = name;
            mFrameRate = frameRate;

            Service.MapResource mapResource = Service.MapResource.Instance;

            MeshFilter meshFilter = mObject.AddComponent<MeshFilter>();
            Mesh mesh = meshFilter.mesh;
            MeshRenderer meshRenderer = mObject.AddComponent<MeshRenderer>();

            Libraries.Starling.TextureAtlas atlas = mapResource.GetMapTextureAtlas(mAtlasName);
            Libraries.Starling.TextureRectangle first = atlas.GetFirstFrame();
            mFrames = atlas.GetFrames();

            // The quad is centred on the object. For a 64 by 32 first frame the corners are
            // (-32,16), (32,16), (32,-16) and (-32,-16), clockwise from the top left.
            Vector3 vec1 = new Vector3(-(first.Origin.width / 2), first.Origin.height / 2);
            Vector3 vec2 = new Vector3(vec1.x + first.Origin.width, vec1.y);
            Vector3 vec3 = new Vector3(vec1.x + first.Origin.width, vec1.y - first.Origin.height);
            Vector3 vec4 = new Vector3(vec1.x, vec1.y - first.Origin.height);
            vec1 *= 1f;
            vec2 *= 1f;
            vec3 *= 1f;
            vec4 *= 1f;

            mesh.vertices = new Vector3[] { vec1, vec2, vec3, vec4 };
            // Two triangles, 1-2-0 and 2-3-0, cover the whole quad.
            mesh.triangles = new int[] { 1, 2, 0, 2, 3, 0 };
            // The UVs match the vertex order, so the top-left corner samples xMin and yMax of the
            // frame's texture rectangle.
            mesh.uv = new Vector2[] {
                new Vector2(first.Texture.xMin, first.Texture.yMax),
                new Vector2(first.Texture.xMax, first.Texture.yMax),
                new Vector2(first.Texture.xMax, first.Texture.yMin),
                new Vector2(first.Texture.xMin, first.Texture.yMin)
            };
            mesh.RecalculateNormals();
            // sharedMaterial uses the atlas material without making a copy for each unit.
            meshRenderer.sharedMaterial = atlas.Material;
        }


        public string AtlasName { get { return mAtlasName; } }
        public bool IsMasterMesh { get { return mIsMasterMesh; } set { mIsMasterMesh = value; } }
        public int FrameRate { get { return mFrameRate; } }
        public Rect[] Frames { get { return mFrames; } }
    }
}
