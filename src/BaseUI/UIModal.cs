/*
 * Wraps one modal GameObject from UIResource.CreateModal: Show activates it and moves it last
 * among its siblings, Hide deactivates it, and Destory destroys it immediately.
 */
using UnityEngine;
using Service;

namespace BaseUI
{
    /// <summary>
    /// UI模态窗口类
    /// </summary>
    public class UIModal 
    {
        private GameObject mModal;

        /// <summary>
        /// 初始化模态元素
        /// </summary>
        public UIModal()
        {
            this.mModal = UIResource.Instance.CreateModal();
        }

        public void Show()
        {
            this.mModal.SetActive(true);
            this.mModal.transform.SetAsLastSibling();
        }

        public void Hide()
        {
            this.mModal.SetActive(false);
        }

        public bool IsShow()
        {
            return this.mModal.activeSelf;
        }

        /// <summary>
        /// After this the wrapper holds a destroyed object; BaseUI drops its reference to the
        /// wrapper right after calling it.
        /// </summary>
        public void Destory()
        {
            UnityEngine.Object.DestroyImmediate(this.mModal);
        }
    }
}
