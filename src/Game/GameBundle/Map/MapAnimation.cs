/*
 * Plays map tile animations by rewriting a quad's UVs whenever its frame index changes. Add keeps
 * one MapAnimationData per atlas tag and gives every MeshFilter with that tag the same mesh, so a
 * single UV update animates them all. Update walks mRender, an array copied from the dictionary by
 * Start. Add alone leaves mRender unchanged, while AddStart, Remove and Unity's own Start call
 * refresh it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameBundle.Map
{
    public class MapAnimationData
    {
        public MapAnimationData()
        {
            FrameRate = 0;
            TotalTime = 0;
            CurrentTime = 0;
            Frame = 0;
            Frames = new Rect[0];
            Mesh = null;
        }

        public int FrameRate { get; set; }

        public float TotalTime { get; set; }

        public float CurrentTime { get; set; }

        public int Frame { get; set; }

        public Rect[] Frames { get; set; }

        public Mesh Mesh { get; set; }

        public void FrameCalculate()
        {
            // For example, 8 frames at 4 fps give a 2 s loop.
            TotalTime = (float)Frames.Length / FrameRate;
        }
    }

    public class MapAnimation : MonoBehaviour
    {
        private Dictionary<string, MapAnimationData> mAnimations = new Dictionary<string, MapAnimationData>();
        private MapAnimationData[] mRender;

        public MapAnimation()
        {
        }

        public Dictionary<string, MapAnimationData> Animations
        {
            get { return mAnimations; }
        }

        private void Start()
        {
            // Copies the dictionary's values so Update can loop over an array. The copy is stale
            // until Start runs again.
            mRender = new MapAnimationData[mAnimations.Count];
            mAnimations.Values.CopyTo(mRender, 0);
        }

        private void Update()
        {
            if (mRender != null)
            {
                for (int i = 0; i < mRender.Length; i++)
                {
                    var item = mRender[i];
                    item.CurrentTime += Time.deltaTime;

                    // For example, a current time of 2.3 s at 4 fps gives frame 9, which wraps to
                    // 1 out of 8.
                    var frame = (int)(item.CurrentTime * item.FrameRate);
                    frame %= item.Frames.Length;

                    if (item.CurrentTime >= item.TotalTime)
                    {
                        // Subtracting one loop length keeps CurrentTime within one loop rather
                        // than letting it grow.
                        item.CurrentTime -= item.TotalTime;
                    }

                    if (frame != item.Frame)
                    {
                        // Mesh.uv returns a copy, so the edited array must be assigned back, as
                        // done below. The vertex order is taken as top-left, top-right,
                        // bottom-right, bottom-left.
                        var uv = item.Mesh.uv;
                        var r = item.Frames[frame];
                        uv[0].Set(r.xMin, r.yMax);
                        uv[1].Set(r.xMax, r.yMax);
                        uv[2].Set(r.xMax, r.yMin);
                        uv[3].Set(r.xMin, r.yMin);

                        // Frame starts at 0, so the mesh keeps its original UVs until the first
                        // change to a different frame.
                        item.Frame = frame;
                        item.Mesh.uv = uv;
                    }
                }
            }
        }

        public void Clear()
        {
            mRender = new MapAnimationData[0];
            mAnimations.Clear();
        }

        public bool Add(MeshFilter meshFilter, string atlasTag, int frameRate, Rect[] frames)
        {
            MapAnimationData animationData;
            bool addAnimations = false;

            if (!mAnimations.TryGetValue(atlasTag, out animationData))
            {
                animationData = new MapAnimationData();
                animationData.FrameRate = frameRate;
                animationData.Frames = frames;
                // Reading meshFilter.mesh gives this filter its own mesh instance, which later
                // filters with the same tag then share.
                animationData.Mesh = meshFilter.mesh;
                animationData.FrameCalculate();
                mAnimations.Add(atlasTag, animationData);
                addAnimations = true;
            }

            // For a tag that is already known, the frameRate and frames passed in are ignored and
            // the filter simply takes the existing mesh.
            meshFilter.sharedMesh = animationData.Mesh;

            return addAnimations;
        }

        public void AddStart(MeshFilter meshFilter, string atlasTag, int frameRate, Rect[] frames)
        {
            if (Add(meshFilter, atlasTag, frameRate, frames))
            {
                // Refreshes mRender only when a new tag was actually added.
                Start();
            }
        }

        public void Remove(string atlasName)
        {
            if (mAnimations.Remove(atlasName))
            {
                Start();
            }
        }
    }
}
