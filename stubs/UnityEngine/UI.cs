// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems) and TextMesh Pro (TMPro).
// Graphics keep their colour, material, sprite and text; a text that changes on an active object
// is reported to the host's transcript. RectTransformUtility maps screen points onto a rect's
// plane through the camera (or straight, for an overlay canvas with no camera).
using Stubs;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }
    }

    public class EventTrigger : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; } = new Material();
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine
{
    public sealed class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam is null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam is null)
                return true;
            Ray ray = cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.forward;
            float denom = Vector3.Dot(ray.direction, normal);
            if (System.MathF.Abs(denom) < 1e-6f)
                return false;
            float d = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            worldPoint = ray.GetPoint(d);
            return d >= 0;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            bool hit = ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world);
            localPoint = rect.InverseTransformPoint(world);
            return hit;
        }
    }
}

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        string _text = "";
        string reported = "";

        public virtual string text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                Report();
            }
        }

        public virtual Material fontMaterial { get; set; } = new Material();

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>The text as shown, without its rich-text tags.</summary>
        public string GetParsedText() => System.Text.RegularExpressions.Regex.Replace(_text, "<[^>]*>", "");

        protected virtual void OnEnable() => Report();

        /// <summary>Tells the host's transcript of a text that shows anew on an active object.</summary>
        void Report()
        {
            string shown = GetParsedText();
            if (shown.Length == 0 || shown == reported || !gameObject.activeInHierarchy)
                return;
            reported = shown;
            Engine.Say($"[text] {name}: {shown}");
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
