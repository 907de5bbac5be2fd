/*
 * Shows dialogue lines one character per timer tick and uses a single button to skip typing, turn
 * the page or close. AddMessage stores lines, except a bracketed one, which sets the speaker name
 * instead. OnNext, the page-change listener, clears the box and types the whole new page, while
 * OnRefresh, the update listener, types only lines added since the last run. MessageNextRender
 * starts a repeating one-second timer for each line, and MessageRender appends a character per
 * tick, then moves on to the next line.
 */
using System.Collections.Generic;
using BaseUI;
using BaseGame;
using Libraries;
using UnityEngine.UI;
using UnityEngine;

namespace Game.GameBundle.UI.CutScene
{
	public class MessageDialogsPanel : BaseUIPanel
	{
		[UIPath("Contents/Text")]
		private Text mContext;
		[UIPath("Name/Text")]
		private Text mName;
		[UIPath("MessageDialogsPanel")]
		private Button mNextButton;
		private Pagination mPagination;
		private List<string> mMessageList;
		/// <summary>
		/// Index of the last line handed to typing; it is -1 before any, and both page listeners
		/// set it to the page end minus one.
		/// </summary>
		private int mLastIndex;
		private int mRenderStartIndex;
		private int mRenderEndIndex;
		private int mRenderTextIndex;
		private int mRenderIndex;
		private string mRenderMessage;
		private bool mNext;
		private bool mFinish;
		private Timer mRenderTimer;
		public override void Create()
		{
			mPagination = new Pagination(0, 3);
			mMessageList = new List<string>();
			mLastIndex = -1;
			mPagination.OnPageChangeListener += OnNext;
			mPagination.OnPageUpdateListener += OnRefresh;
			mNextButton.onClick.AddListener(OnNextButton);
		}

		private void OnNextButton()
		{
			// A live timer means typing is under way, so the click stops it and writes the whole
			// current page at once; the next click then turns the page.
			if(mRenderTimer != null){
				mRenderTimer.Destory();
				mRenderTimer = null;
				mContext.text = string.Empty;
				for(int i = mPagination.PageStartIndex, c = mPagination.PageEndIndex; i < c; i++){
					mContext.text += mMessageList[i];
				}
			}else if(!mPagination.IsLastPage){
				mPagination.Next();
				return;
			}else if(!mNext && mFinish){
				Hide();
				return;
			}
		}

		public override void Init(object[] arguments)
		{
			
		}

		public void AddMessage(string message)
		{
			// Expects a non-empty message, since its first and last characters are read. Example:
			// "[Guide]" sets the name to Guide and adds nothing to the list.
			if(message[0] == '[' && message[message.Length-1] == ']') 
			{ 
				mName.text = message.Substring(1, message.Length-2);
			}else{
				mMessageList.Add(message);
				mPagination.Records = mMessageList.Count;
			}
		}

		private void OnRefresh(Pagination pagination)
		{
			// Rendering resumes after the last index already typed, so earlier lines on the page
			// are not typed twice.
			mRenderStartIndex = mLastIndex + 1;
			mRenderEndIndex = mPagination.PageEndIndex;
			mLastIndex = mPagination.PageEndIndex - 1;
			MessageStartRender();
		}

		private void OnNext(Pagination pagination)
		{
			mContext.text = string.Empty;
			mRenderStartIndex = mPagination.PageStartIndex;
			mRenderEndIndex = mPagination.PageEndIndex;
			mLastIndex = mPagination.PageEndIndex - 1;
			MessageStartRender();
		}

		private void MessageStartRender()
		{
			mRenderIndex = mRenderStartIndex;
			MessageNextRender();
		}

		private void MessageNextRender()
		{
			// Past the page end the timer field is cleared, which is what lets OnNextButton treat
			// typing as finished.
			if(mRenderIndex >= mRenderEndIndex) {
				mRenderTimer = null;
				return;
			}
			mRenderTextIndex = 0;
			mRenderMessage = mMessageList[mRenderIndex++];

			mRenderTimer = AddTimer(1f, true, MessageRender);
		}

		private void MessageRender(Timer timer, params object[] arguments)
		{
			if(mRenderTextIndex < mRenderMessage.Length)
				mContext.text += mRenderMessage[mRenderTextIndex++];
			else{
				MessageNextRender();
				timer.Interval = false;
			}
		}

		public bool Next {
			set {
				mNext = value;
				if(mPagination.IsLastPage) {
				}
			}
		}

		public bool Finish {
			set {
				mFinish = value;
			}
		}
	}
}
