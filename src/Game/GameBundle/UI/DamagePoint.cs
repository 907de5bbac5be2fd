/*
 * Shows a floating combat number over a unit. The full constructor picks the text, font size and
 * colour from the DamageType, trims old numbers under the unit's "UIDamage" child and parents
 * itself there. It then hooks Update, which advances a timer and calls ScaleDamage every frame.
 * ScaleDamage pops the size on a quintic curve, fades the number out and drifts it vertically.
 * After 1.5 s the number unhooks itself and is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using BaseGame;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Unit;

/// <summary>
/// 浮動傷害
/// </summary>
namespace Game.GameBundle.UI
{
    public class DamagePoint : BaseUI.BaseUI
    {
        #region FIELDS
        public static Color NORMAL = new Color(1, 1, 1, 1);
        public static Color CRITICAL = new Color(1, 1, 0, 1);
        public static Color HEAL = new Color(0, 1, 0, 1);
        public static Color SELF = new Color(1, 0.5019608f, 0, 1);
        public static Color OTHER = new Color(1, 0, 0, 1);
        public static Color HEAL_MP = new Color(0, 0, 1, 1);
        /// <summary>
        /// Lifetime in seconds. ScaleDamage uses the same span as 1500 ms.
        /// </summary>
        private const float TIME = 1.5f;
        public static Texture CRITICAL_IMAGE = null;

        /// <summary>
        /// Base size. ScaleDamage doubles it, so 18 settles at 36.
        /// </summary>
        private int fontSize = 18;
        
        private int objRanPosX;
        private int objRanPosY;
        private Transform unitPos;
        [UIPath("DamageNum")]
        private Text mDamage;
        private Vector2[] mMovement = new Vector2[8];
        private float mTimer;
        private Image criImage;
        private Vector2 criImageSize;
        private bool isSelfSet;

        private DamageType mType;
        #endregion
        #region METHODS
        /// <summary>
        /// Only sets the text and colour. No position, parent or update hook is set.
        /// </summary>
        public DamagePoint(int damage):base(Core.UIDamage)
        {
            mDamage.text = damage.ToString();
            mDamage.color = DamagePoint.NORMAL;
        }
        public DamagePoint(DamageType type, int damage, Vector3 position, bool isSelf, BaseUnit unit):base(Core.UIDamage)
        {
            mType = type;
            // Zero damage of any type other than MISS, PARRY or BLOCK stops here, so the number is
            // not placed, coloured or animated.
            if (damage == 0 && mType != DamageType.MISS  && mType != DamageType.PARRY && mType != DamageType.BLOCK) return;
            unitPos = unit.Object.transform;
            Transform uiTrans = unitPos.Find("UIDamage");
            int uiChildCount = uiTrans.childCount;

            // Keeps the newest four existing children. With 7 children, indices 0 to 2 are
            // destroyed, which leaves 4 plus this one.
            if (uiChildCount > 4)
            {
                for (int i = 0; i < uiChildCount - 4; i++)
                {
                    GameObject.Destroy(uiTrans.GetChild(i).gameObject);
                }
            }

            switch (type)
            {
                case DamageType.MISS:
                    mDamage.text = "miss";
                    break;
                case DamageType.PARRY:
                    mDamage.text = "parry";
                    break;
                default:
                    mDamage.text = damage.ToString();
                    break;
            }
            switch(type)
            {
                case DamageType.CRITICAL:
                    fontSize = 22;

                    criImage = mObject.GetComponent<Image>();
                    criImage.enabled = true;
                    // Width is 24 plus 10 per character, so "150" gives 54. The resulting size is
                    // stored as the base for ScaleDamage.
                    criImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 24 + (float)mDamage.text.Length * 10);
                    criImageSize = criImage.rectTransform.sizeDelta;
                    break;
                case DamageType.MISS:
                    fontSize = 8;
                    break;
                case DamageType.PARRY:
                    fontSize = 8;
                    break;
                case DamageType.BLOCK://1002474:Damage：不會顯示阻擋
                    fontSize = 10;
                    break;
                default:
                    fontSize = 18;
                    break;
            }

            switch (type)
            {
                case DamageType.CRITICAL:
                    mDamage.color = DamagePoint.CRITICAL;
                    break;
                case DamageType.HEAL:
                    mDamage.color = DamagePoint.HEAL;
                    break;
                case DamageType.MISS:
                    mDamage.color = DamagePoint.NORMAL;
                    break;
                case DamageType.PARRY:
                    mDamage.color = DamagePoint.NORMAL;
                    break;
                case DamageType.BLOCK:
                    // For BLOCK and NORMAL, the victim's own hits use SELF and everyone else's use
                    // OTHER.
                    mDamage.color = isSelf ? DamagePoint.SELF : DamagePoint.OTHER;
                    break;
                case DamageType.NORMAL:
                    mDamage.color = isSelf ? DamagePoint.SELF : DamagePoint.OTHER;
                    break;
                case DamageType.HEAL_MP:
                    mDamage.color = DamagePoint.HEAL_MP;
                    break;
                default:
                    mDamage.color = DamagePoint.NORMAL;
                    break;
            }

            System.Random r = new System.Random();
            // Next excludes its upper bound, so X falls in -24 to 18 in steps of 6, and Y in 24 to
            // 52 in steps of 4.
            objRanPosX = r.Next(-4, 4) * 6;
            objRanPosY = 40 + r.Next(-4, 4) * 4;
            mObject.transform.position = position;
            // SetParent keeps the world position set just before it.
            mObject.transform.SetParent(uiTrans);

            mTimer = 0;
            isSelfSet = isSelf;
            AddOnUpdate(Update);


        }

        /// <summary>
        /// Once 1.5 s have accumulated, the hook is removed before Destroy so it does not run
        /// again.
        /// </summary>
        private void Update()
        {
            mTimer += Time.deltaTime;
            ScaleDamage();
            if (mTimer >= TIME)
            {
                RemoveOnUpdate(Update);
                Destroy();
            }
        }

        /// <summary>
        /// A degree-5 Bernstein (Bezier) blend of control values a to f: t=0 gives a and t=1 gives
        /// f. With 0, 1.3, 2.4, 1.7, 1.4, 1, t=0.5 gives 55.5/32 ≈ 1.73, an overshoot.
        /// </summary>
        private double easing(double t, double a, double b, double c, double d, double e, double f)
        {
            return (1 - t) * (1 - t) * (1 - t) * (1-t) * (1 - t) * a + 5 * (1 - t) * (1 - t) * (1 - t) * (1 - t) * t * b + 10 * (1 - t) * (1 - t) * (1 - t) * t * t * c
                + 10 * (1 - t) * (1 - t) * t*t*t * d + 5 * (1 - t) * t*t*t*t*e + t* t * t * t * t * f;
        }

        private void ScaleDamage()
        {
            // Guards against frames after the text or object is gone.
            if (mDamage == null || mObject == null) return;
            // Converts seconds to milliseconds so the constants below read as 1500 and 300 ms.
            double t = mTimer * 1000;
            double T = 1500;
            double TS = 300;

            // For the first 300 ms the curve runs with t/300. At 150 ms an 18 size becomes
            // (int)(18·1.73·2) = 62, and after that it stays at 36.
            mDamage.fontSize = (int)(fontSize * (t <= TS ? easing(1 - (TS - t) / TS, 0, 1.3, 2.4, 1.7, 1.4, 1) : 1)*2);
            //圖片
            if (criImage != null)
            {
                // The critical image follows the same curve and doubling as the text.
                criImage.rectTransform.sizeDelta = criImageSize * (float)(t <= TS ? easing(1 - (TS - t) / TS, 0, 1.3, 2.4, 1.7, 1.4, 1) : 1) * 2f;
            }
            //消失
            TS = T - 800;
            mDamage.color = new Color(mDamage.color.r, mDamage.color.g, mDamage.color.b,
                                         t <= TS ? 1 : (float)(1 - (t - TS) / (T - TS)));

            //飛行
            TS = T;
            if (!isSelfSet)
            {
                mObject.transform.position = new Vector2(unitPos.position.x + objRanPosX,
                                                     unitPos.position.y + objRanPosY + (float)((1 - (TS - t) / T)*80));
            }
            else
            {
                mObject.transform.position = new Vector2(unitPos.position.x + objRanPosX,
                                                     unitPos.position.y + objRanPosY - (float)((1 - (TS - t) / T)*80));
            }

        }
        #endregion
    }
}
