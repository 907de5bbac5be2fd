/*
 * Splits a record count into fixed-size pages, tracks the current 1-based page and its start
 * offset, and raises events when the page, the page's contents or the page count change. Changes
 * to Records or Limit go through Update, which recomputes the page count and then either resets to
 * page 1, moves the start offset, or only signals new contents. Every navigation call goes through
 * the Page setter, which keeps mIndex in step with mCurrentPage.
 */
using UnityEngine;
using System;

namespace Libraries
{
	public class Pagination
	{
		protected int mRecords;
		protected int mLimit;
		protected int mCurrentPage = 1;
		/// <summary>
		/// -1 makes the first Update always see a changed page count.
		/// </summary>
		protected int mTotalPage = -1;

		/// <summary>
		/// Zero-based index of the first record on the current page, (page - 1) * limit.
		/// </summary>
		protected int mIndex;

		public event System.Action<Pagination>   OnPageChangeListener = delegate { };
		public event System.Action<Pagination>   OnPageUpdateListener = delegate { };
		public event System.Action<Pagination>   OnTotalPageChangeListener    = delegate { };

		public Pagination(int records, int limit)
		{
			Update (records, limit);
			mRecords = records;
			mLimit = limit;
		}

		private void Update(int records, int limit)
		{
			int preveRecords = mRecords;
			mRecords = records;

			int preveLimit = mLimit;
			mLimit = limit;

			int prevePage = mTotalPage;
			// Example: 25 records at limit 10 gives ceil(2.5) = 3 pages; 0 records gives 0, which
			// is raised to 1 below.
			mTotalPage = (int)Math.Ceiling ((double)mRecords / (double)mLimit);
			if (mTotalPage != prevePage)
			{
				if (mTotalPage < 1)
					mTotalPage = 1;

				OnTotalPageChangeListener (this);
			}

			// When the page count shrinks below the current page, this jumps back to page 1
			// through the Page setter, which fires OnPageChange rather than OnPageUpdate.
			if (mCurrentPage > mTotalPage)
			{
				this.Page = 1;
			}
			else if (mLimit != preveLimit)
			{
				mIndex = (mCurrentPage - 1) * mLimit;
				OnPageUpdateListener (this);
			}
			else if (mCurrentPage == prevePage || mCurrentPage == mTotalPage)
			{
				if (mRecords != preveRecords)
					OnPageUpdateListener (this);
			}
		}

		public int Records
		{
			get			{ return mRecords; }
			set
			{ 
				if (mRecords != value)
					Update (value, mLimit);
			}
		}
		public int Limit
		{
			get			{ return mLimit; }
			set
			{ 
				if (mLimit != value)
					Update (mRecords, value);
			}
		}
		public int Page
		{
			get			{ return mCurrentPage; }
			set
			{
				if (mCurrentPage != value)
				{
					mCurrentPage = value;
					// There is no range check here; the navigation methods and Update keep the
					// value within 1..TotalPage.
					mIndex = (mCurrentPage - 1) * mLimit;
					OnPageChangeListener (this);
				}
			}
		}
		public int PageStartIndex
		{
			get			{return mIndex;}
		}

		public int PageEndIndex
		{
			get 
			{ 
				// The end index is exclusive and clamped to the record count: start 20, limit 10
				// and 25 records gives 25.
				int index =  mIndex + mLimit;
				return index < mRecords ? index : mRecords;
			}
		}
		public int TotalPage
		{
			get			{return mTotalPage;}
		}

		public bool IsLastPage
		{
			get         {return mCurrentPage == mTotalPage; }
		}

		public void Refresh()
		{
			OnPageUpdateListener (this);
		}

		/// <summary>
		/// the whole data index for each page
		/// </summary>
		public int GetPageByIndex(int index)
		{
			// Maps a zero-based overall index to its 1-based page: index 10 at limit 10 gives page
			// 2.
			return (int)Math.Ceiling ((double)(index + 1) / (double)mLimit);
		}

		/// <summary>
		/// the current page data index
		/// </summary>
		public int GetIndexByIndexLimit(int index)
		{
			return mIndex + index;
		}

		/// <summary>
		/// index is the whole data index
		/// </summary>
		public int GetIndexLimitByIndex(int index)
		{
			return index % mLimit;
		}

		public void First()
		{
			if (mCurrentPage != 1)
				this.Page = 1;
		}

		public void Last()
		{
			if (mCurrentPage != mTotalPage)
				this.Page = mTotalPage;
		}

		public void Next()
		{
			if (mCurrentPage < mTotalPage)
				this.Page = mCurrentPage + 1;
		}

		public void Previous()
		{
			if (mCurrentPage > 1)
				this.Page = mCurrentPage - 1;
		}

		public void NextLoop()
		{
			this.Page = mCurrentPage < mTotalPage ? mCurrentPage + 1 : 1;
		}

		public void PreviousLoop()
		{
			this.Page = mCurrentPage > 1 ? mCurrentPage - 1 : mTotalPage;
		}
	}

}
