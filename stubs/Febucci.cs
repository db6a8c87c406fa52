// Stand-in for Febucci Text Animator: TextAnimator_TMP.textFull shows its text in the TMP text of
// its object, and the typewriter shows text plainly, all at once.
using TMPro;
using UnityEngine;

namespace Febucci.UI.Core
{
    public abstract class TAnimCore : MonoBehaviour
    {
        public string textFull
        {
            get => GetComponent<TMP_Text>()?.text ?? "";
            set
            {
                var tmp = GetComponent<TMP_Text>();
                if (tmp != null)
                    tmp.text = value;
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
