/*
 * Each frame after updates, copies the parent camera's field of view to every child camera. When
 * an ending camera is set, it also keeps that camera rendering into a texture 1080 pixels high
 * whose width follows the parent's aspect, and shows that texture through a RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class MCameraSync : MonoBehaviour
{
    [SerializeField] private Camera parent;
    [SerializeField] private Camera[] child;
    [SerializeField] private Camera endingCamera;
    private RenderTexture ReplaceRenderTexture;
    [SerializeField] private RawImage Imaged;

    private void LateUpdate()
    {
        foreach(Camera cam in child)
        {
            cam.fieldOfView = parent.fieldOfView; 
        }

        if (endingCamera != null)
        {
            // The texture is rebuilt only when the aspect changes. At 16:9, width is (int)(1080 *
            // 1.777...) = 1920. The old texture is released first.
            if (ReplaceRenderTexture == null
                || ReplaceRenderTexture.width != (int)(1080f * parent.aspect)
                || ReplaceRenderTexture.height != 1080)
            {
                if (ReplaceRenderTexture != null) Destroy(ReplaceRenderTexture);
                ReplaceRenderTexture = new CustomRenderTexture((int)(1080f * parent.aspect), 1080, RenderTextureFormat.Default);
                Imaged.texture = ReplaceRenderTexture;
                endingCamera.targetTexture = ReplaceRenderTexture;
                // Resizes the RawImage to the new texture's pixel size, so its rect changes along
                // with every rebuild.
                Imaged.SetNativeSize();
            }

            endingCamera.fieldOfView = parent.fieldOfView;
        }
    }
}
