/*
 * Letterboxes the main camera to the 960x540 aspect ratio. It reapplies this whenever the screen
 * size changes, and it broadcasts a resolution-change event first.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    public class TCameraScreenAdapter : MonoBehaviour
    {
        private int curScreenWidth;
        private int curScreenHeight;

        private Rect viewRect = Rect.zero;
        private ChangeResolutionEvent resChgEvent = new ChangeResolutionEvent();
        
        // Use this for initialization
        void Start()
        {
            curScreenWidth = Screen.width;
            curScreenHeight = Screen.height;

            AdjustCameraRect();
        }

        void AdjustCameraRect()
        {
            // Ratio is height over width. For example, 1024x768 gives 0.75, which is taller than
            // 0.5625, so height becomes 0.5625 / 0.75 = 0.75 and y = 0.125, centring bars top and
            // bottom. Wider screens keep the full viewport.
            float screenRatio = (float)Screen.height / Screen.width;
            viewRect.x = 0;
            viewRect.width = 1;
            //960*540
            if (screenRatio > (540f/960f))
            {
                viewRect.height = (540f / 960f) / screenRatio;
                viewRect.y = (1 - viewRect.height) * 0.5f;
            }
            else
            {
                viewRect.height = 1;
                viewRect.y = 0;
            }

            Camera.main.rect = viewRect;
        
        }

        // Update is called once per frame
        void Update()
        {
            if (Screen.width != curScreenWidth || Screen.height != curScreenHeight)
            {
                // SendEvent calls listeners synchronously, so they run before the camera rect is
                // adjusted and before the stored size is updated.
                TEventManager.instance.SendEvent(resChgEvent);
                AdjustCameraRect();
                curScreenWidth = Screen.width;
                curScreenHeight = Screen.height;
            }
        }
    }
}
