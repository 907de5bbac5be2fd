/*
 * Plays a sprite-sheet emotion on a player's face. Setting shows the emotion slot, hides the
 * normal face slots, and sets the texture scale to one cell of the sheet. Update picks the cell
 * for the elapsed time. When the frame list runs out, Cancel restores the face slots and removes
 * this component.
 */
using UnityEngine;
using Game.GameBundle.DataModel.Player;

using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;


public class RunPlayerEmotionComponent : MonoBehaviour
{
    private float framePerSec = 30;

    private Material emoMaterial;
    private PlayerSpine pSpine;

    private int totalImage;
    /// <summary>
    /// Sequence of sheet cell indices; elapsed time times the frame rate indexes into it.
    /// </summary>
    private int[] frames;
    private int curFrame = -1;

    private float startTime;
    private bool _isStart = false;
    private Vector2 thisOffset = Vector2.zero;

    static string[] allFaceSlot = { "f_eyebrow", "f_eyes", "f_eyes_hit", "f_mouth" };


    public void Setting(Material setEmoMaterial,Player setUser, int setTotalImage,int[] setFrames,int frameRate)
    {
        // An empty frame list restores the face immediately and removes the component.
        if (setFrames.Length == 0)
        {
            Cancel();
            return;
        }    

        framePerSec = frameRate;

        startTime = Time.time;
        emoMaterial = setEmoMaterial;
        pSpine = setUser.Spine;
        totalImage = setTotalImage;
        frames = setFrames;

        Slot emoSlot = pSpine.Animation.skeleton.FindSlot("emo_1/f_emo_1");
        Attachment atta = pSpine.Animation.skeleton.GetAttachment("emo_1/f_emo_1", "emo_1/f_emo_1");
        emoSlot.attachment = atta;

        for (int i = 0; i < allFaceSlot.Length; i++)
        {
            Slot s = pSpine.Animation.skeleton.FindSlot(allFaceSlot[i]);
            s.attachment = null;
        }

        Vector2 scale = emoMaterial.GetTextureScale("_MainTex");
        // One cell wide, e.g. 8 images gives 0.125.
        scale.x = 1.0f / setTotalImage;

        emoMaterial.SetTextureScale("_MainTex", scale);


        // A cell index n starts at n / totalImage, e.g. cell 3 of 8 gives 0.375.
        thisOffset.x = (float)setFrames[0] / (float)totalImage;

        emoMaterial.SetTextureOffset("_MainTex", thisOffset);

        _isStart = true;
    }

    void Update()
    {
        if (_isStart == false)
            return;

        float time = Time.time - startTime;
        // At 30 frames per second, 0.5 seconds gives frame 15.
        int frame = (int)(time * framePerSec);

        if (frame >= frames.Length)
        {
            Cancel();
            return;
        }

        int curImageIndex = frames[frame];

        // The offset is written only when the cell changes, so repeated cells cost nothing.
        if (curImageIndex != curFrame)
        {
            thisOffset.x = (float)curImageIndex / (float)totalImage;
            emoMaterial.SetTextureOffset("_MainTex", thisOffset);
            curFrame = curImageIndex;
        }
    }

    public void Cancel()
    {
        // Called before Setting, pSpine is null and only the component is removed.
        if (pSpine != null)
        {
            Slot emoSlot = pSpine.Animation.skeleton.FindSlot("emo_1/f_emo_1");
            emoSlot.attachment = null;

            for (int i = 0; i < allFaceSlot.Length; i++)
            {
                Slot s = pSpine.Animation.skeleton.FindSlot(allFaceSlot[i]);
                // Each face slot gets back the attachment that shares its name.
                Attachment atta = pSpine.Animation.skeleton.GetAttachment(allFaceSlot[i], allFaceSlot[i]);
                s.attachment = atta;
            }
        }


        // Removes only this component, not its GameObject.
        Destroy(this);
    }
}
