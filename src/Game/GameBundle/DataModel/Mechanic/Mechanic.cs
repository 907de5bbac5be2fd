/*
 * A movable map unit registered for UnitType.MECHANIC, whose visuals come from Spine assets loaded
 * asynchronously by mechanic id. The constructor adds a SkeletonAnimation, sets layer and height,
 * starts an async scale load and adds a trigger collider. The SetAppearance overloads fill the
 * skeleton later, and one of them also queues a named animation and raises AppearanceChanged. A
 * Rigidbody2D exists only after createRigid has run. Destroy clears the animation reference so
 * that late asset callbacks do nothing.
 */
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;
using Service;
using Spine.Unity;
using UnityEngine;

namespace Game.GameBundle.DataModel.Mechanic
{
    [MapWorldUnitRegister(UnitType.MECHANIC)]
    [MapWorldUnitSortOrder(true)]
    public class Mechanic : BaseUnitMove
    {
        private int mMechId;
        private SkeletonAnimation mAnimation;
        private Rigidbody2D mRigibody;
        private bool misInteractive;
        
        public int time = 800;

        public Mechanic(
            int id,
            int mechId
            )
            : base("MECHANIC", UnitType.MECHANIC, id)
        {
            mMechId = mechId;

            // renderer
            mAnimation = mObject.AddComponent<SkeletonAnimation>();
            mObjectRenderer = mObject.GetComponent<Renderer>();

            //add to obj layer
            mObject.layer = 8;
            // SetScale returns before its asset arrives, so the scale may change after the
            // constructor has finished.
            SetScale();
            
            Height = 6;
            // add collider
            AddCollide();
            // This relies on AddCollide having attached a BoxCollider2D; without one, GetComponent
            // returns null and this line throws.
            mObject.GetComponent<BoxCollider2D>().isTrigger = true;

            
        }
        public event System.Action<Mechanic> AppearanceChanged;

        /// <summary>
        /// The body gets no gravity and is frozen on all axes, so physics does not move it.
        /// stopMove and getRigid need this to have run, because mRigibody is null before it.
        /// </summary>
        public void createRigid()
        {
            mObject.AddComponent<Rigidbody2D>();
            mRigibody = mObject.GetComponent<Rigidbody2D>();
            mRigibody.gravityScale = 0;
            mRigibody.angularDrag = 0;
            mRigibody.constraints = RigidbodyConstraints2D.FreezeAll;
        }
    
        public void stopMove()
        {
            mRigibody.velocity = new Vector2(0,0);
        }

        public Rigidbody2D getRigid
        {
            get
            {
                return mRigibody;
            }
        }
    
        public void SetScale()
        {
            SpineResource.Instance.GetMechanicAssetAsync(mMechId,
                delegate(MechanicSkelDataAsset dataAsset)
                {
                    if (mObject == null) return;
                    // This multiplies the current scale, so repeated calls compound: a scale of 1
                    // with SizeX 2 becomes 2 after one call and 4 after two.
                    Vector2 scale = new Vector2(mObject.transform.localScale.x * dataAsset.SizeX, mObject.transform.localScale.y * dataAsset.SizeY);
                    mObject.transform.localScale = scale;
                });
        }
        public void SetAppearance(System.Action loadSuccess = null)
        {
             
            bool isCached = SpineResource.Instance.GetMechanicAssetAsync(mMechId,
                delegate(MechanicSkelDataAsset dataAsset)
                {

                    // The unit may be destroyed before the asset arrives, so the load is skipped.
                    if (mAnimation == null) return;
                    mAnimation.skeletonDataAsset = dataAsset.SkelDataAsset;
                    mAnimation.initialSkinName = dataAsset.Skin;
                    mAnimation.Initialize(true);
                    if (loadSuccess != null)
                        loadSuccess();
                });
        }

        public void SetAppearance(int id,string name, bool loop, System.Action loadSuccess = null)
        {
           
            SpineResource.Instance.GetMechanicAssetAsync(id,
                 delegate (MechanicSkelDataAsset dataAsset)
                 {
                     if (mAnimation == null) return;
                     mAnimation.skeletonDataAsset = dataAsset.SkelDataAsset;
                     mAnimation.initialSkinName = dataAsset.Skin;
                     mAnimation.Initialize(true);
     
                
                     // The animation is queued on track 0 with no delay, right after Initialize.
                     // Only this overload raises AppearanceChanged, and it does so before
                     // loadSuccess runs.
                     mAnimation.state.AddAnimation(0, name, loop, 0);

                    if (AppearanceChanged != null)
                        AppearanceChanged(this);
                    if (loadSuccess != null)
                         loadSuccess();
                     
                 });
            
        }

        public override int Direction
        {
            get
            {
                return mDirection;
            }
            set
            {
                mDirection = value;
            }
        }

        public int MechId { get { return mMechId; } }

        public override void Destroy()
        {

            // Clearing mAnimation first makes any still-pending asset callback hit its null guard
            // and return instead of touching a destroyed unit.
            mAnimation = null;
            base.Destroy();
        }
        public bool IsInterActive 
        { get
            {
                return misInteractive;
            }
            set
            {
                misInteractive = value;
            }
        }
        ~Mechanic()
        {
            Debug.Log("~Mechanic");
        }
    
    }
}
