/*
 * Flies an effect along a three-point Bezier curve and destroys it when time runs out. Setting
 * raises both ends by their tile heights and builds a midpoint, lifted for projectile effects.
 * Update counts the remaining time down and samples the curve until it reaches zero.
 */
using Game.GameBundle.Map;
using Libraries;
using UnityEngine;

public class MoveEffectComponent : BaseGame.BaseComponent
{
    public Vector2 mSort, mDes;
    private Vector2[] mWayPoint;
    public float mCurrent, mMaxTime;
    private bool OnStart;

    public void Setting(MapWorld mMap, Vector2 sort, Vector2 des, float time, EffectType effecttype = EffectType.NONE, float dis = 0, 
        int rotate = 0, int moveX = 0, int moveY = 0)
    {
        Tile st = mMap.MapTile.GetTileByPoint(sort);
        Tile el = mMap.MapTile.GetTileByPoint(des);
        // The start is lifted by tile Height times 16 plus the given offsets, e.g. height 1 and
        // moveY 5 adds 21.
        mSort = new Vector2(sort.x + moveX, sort.y + (st.Height * 16) + moveY);
        mDes = new Vector2(des.x, des.y + (el.Height * 16));
        mCurrent = time;
        OnStart = true;

        Vector2 mMid = Vector2.Lerp(mSort, mDes, 0.5f);

        switch (effecttype)
        {            
            case EffectType.PROJECT_TILE:
                // Arcs the path, e.g. dis 2 raises the midpoint by 60.
                mMid.y += dis * 30;
            break;
            case EffectType.LINEAR:
            break;
        }

        // Points run from destination to start because the curve parameter goes from 1 down to 0
        // as mCurrent counts down.
        mWayPoint = new Vector2[3] {mDes,mMid,mSort};
        mMaxTime = mCurrent;

        transform.Rotate(0, 0, rotate);
    }

    void Update()
    {
        if (!OnStart) return;
        mCurrent -= Time.deltaTime;
        // A time of zero or less destroys the effect on its first frame, before any division by
        // mMaxTime.
        if (mCurrent > 0)
            transform.position = BezierCurve2D.GetBezierPoint(mCurrent / mMaxTime, mWayPoint, 0, 3);
        else
        {
            Destroy(gameObject);
        } 
    }
}
