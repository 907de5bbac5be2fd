// Engine stand-in (UI part): layout groups keep their settings; children are not moved by them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        RectOffset mPadding = new RectOffset();
        TextAnchor mChildAlignment = TextAnchor.UpperLeft;

        protected LayoutGroup() { }

        /// <summary>
        /// These setters, and those of GridLayoutGroup, only store the value; Unity's also mark the
        /// layout for a rebuild.
        /// </summary>
        public RectOffset padding { get { return mPadding; } set { mPadding = value; } }
        public TextAnchor childAlignment { get { return mChildAlignment; } set { mChildAlignment = value; } }

        protected override void Awake()
        {
            base.Awake();
            UIHelper.Rect(this);
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        Corner mStartCorner = Corner.UpperLeft;
        Axis mStartAxis = Axis.Horizontal;
        Vector2 mCellSize = new Vector2(100f, 100f);
        Vector2 mSpacing = Vector2.zero;
        Constraint mConstraint = Constraint.Flexible;
        int mConstraintCount = 2;

        public GridLayoutGroup() { }

        public Corner startCorner { get { return mStartCorner; } set { mStartCorner = value; } }
        public Axis startAxis { get { return mStartAxis; } set { mStartAxis = value; } }
        public Vector2 cellSize { get { return mCellSize; } set { mCellSize = value; } }
        public Vector2 spacing { get { return mSpacing; } set { mSpacing = value; } }
        public Constraint constraint { get { return mConstraint; } set { mConstraint = value; } }

        /// <summary>Columns or rows when constrained; at least 1.</summary>
        public int constraintCount { get { return mConstraintCount; } set { mConstraintCount = value < 1 ? 1 : value; } }
    }
}
