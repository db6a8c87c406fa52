// Stand-in for Febucci Text Animator: TextAnimator_TMP.textFull shows its text, without its
// animation tags, in the TMP text of its object, and the typewriter shows text plainly, all at once.
using TMPro;
using UnityEngine;

namespace Febucci.UI.Core
{
    public abstract class TAnimCore : MonoBehaviour
    {
        string full = "";

        /// <summary>The text with its animation tags; the TMP text gets it without them.</summary>
        public string textFull
        {
            get => full;
            set
            {
                full = value ?? "";
                var tmp = GetComponent<TMP_Text>();
                if (tmp != null)
                    tmp.text = System.Text.RegularExpressions.Regex.Replace(full, "{[^}]*}", "");
            }
        }
    }

    public abstract class TypewriterCore : MonoBehaviour
    {
        public bool isShowingText => false;
        public void SkipTypewriter() { }
    }
}

namespace Febucci.UI
{
    public class TextAnimator_TMP : Core.TAnimCore { }

    public class TypewriterByCharacter : Core.TypewriterCore { }
}
