/*
 * Plays a looping frame animation on the quad mesh of this GameObject's MeshFilter by rewriting
 * its four UVs to the atlas rect of the current frame. Frames and FrameRate together set the loop
 * length, and Update picks the frame from the accumulated time.
 */
using UnityEngine;

namespace Libraries.Starling
{
	public class AtlasSpriteRenderer : MonoBehaviour
	{
		private Rect[] mFrames = new Rect[0];
		private int    mFrameRate;
		private float  mTotalTime;
		private float  mCurrentTime;
		private int    mFrame;

		private Mesh   mMesh;

		private bool   mPlay;

		public int FrameRate
		{
			get			{ return mFrameRate; }
			set			
			{ 
				mFrameRate  = value;
				// Loop length in seconds: 8 frames at 12 fps gives about 0.67.
				mTotalTime = (float)mFrames.Length / mFrameRate;
			}
		}

		public Rect[] Frames
		{
			get			{ return mFrames; }
			set			
			{ 
				mFrames     = value;
				mTotalTime = (float)mFrames.Length / mFrameRate;
			}
		}

		public bool Play
		{
			get 		{ return mPlay; }
			set         { mPlay = value; }
		}

		private void Start()
		{
			mCurrentTime = 0;
			mFrame     = 0;
			mMesh      = this.GetComponent<MeshFilter>().mesh;

			mPlay 	   = true;
		}

		private void Update()
		{
			if (mPlay)
			{
				mCurrentTime += Time.deltaTime;

				// At 12 fps, 0.5 s elapsed gives frame 6; the modulo keeps the index inside the
				// array.
				int currentFrame = (int)(mCurrentTime * mFrameRate);
				currentFrame %= mFrames.Length;

				if (mCurrentTime >= mTotalTime)
				{
					mCurrentTime -= mTotalTime;
				}

				// mFrame starts at 0, so frame 0's UVs are applied only when the loop wraps back
				// to it; until then the mesh keeps the UVs it already had.
				if (currentFrame != mFrame)
				{
					var uvs = mMesh.uv;
					var rect = mFrames [currentFrame];

					// The corner order top-left, top-right, bottom-right, bottom-left matches the
					// vertex order that Image builds.
					uvs[0].Set(rect.xMin, rect.yMax);
					uvs[1].Set(rect.xMax, rect.yMax);
					uvs[2].Set(rect.xMax, rect.yMin);
					uvs[3].Set(rect.xMin, rect.yMin);

					mFrame = currentFrame;
					mMesh.uv = uvs;
				}
			}
		}

	}

}
