/*
 * Fills a status panel from outside code through write-only properties. Awake caches the job icon
 * image and the level, HP and MP text fields by child path. Each setter then updates one of them;
 * Job fetches its icon from the UI resource service.
 */
using Game.GameBundle.DataModel.MMO;
using UnityEngine;
using UnityEngine.UI;

namespace Components
{
    public class HealthInfo : MonoBehaviour {
        private Image mJobImage;
        private Text mLevel;
        private Text mExp;
        private Text mHp;
        private Text mMp;

        public void Awake()
        {
            // These child paths must exist under this object, or GetComponent is called on null.
            mJobImage = transform.Find("JobImage").GetComponent<Image>();
            mLevel = transform.Find("JobImage/Level/Text").GetComponent<Text>();
            mExp = transform.Find("Exp/InfoText").GetComponent<Text>();
            mHp = transform.Find("Hp/InfoText").GetComponent<Text>();
            mMp = transform.Find("Mp/InfoText").GetComponent<Text>();
        }

        public JobID Job
        {
            set {
                mJobImage.sprite = Service.UIResource.Instance.GetJobIcon(value);
            }
        }

        public int Level
        {
            set { mLevel.text = value.ToString(); }
        }

        public int HP
        {
            set { mHp.text = value.ToString(); }
        }

        public int MP
        {
            set { mMp.text = value.ToString(); }
        }


    }
}
