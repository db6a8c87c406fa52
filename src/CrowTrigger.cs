/*
 * Fades a CanvasGroup toward 0.8 alpha while Go has switched it on, and fades it out after No. The
 * first frame off after a Go also deactivates bam.
 */
using UnityEngine;

public class CrowTrigger : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup can;
    [SerializeField]
    private GameObject bam;
    private bool on = false;
    private bool goal = false;

    public void Go()
    {
        goal = true;
        on = true;
    }

    public void No()
    {
        on = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (on)
        {
            // At 10 per second, alpha climbs from 0 to the 0.8 cap in about 0.08 s.
            can.alpha += UnityEngine.Time.deltaTime * 10;
            if (can.alpha > 0.8f)
            {
                can.alpha = 0.8f;
            }
        }
        if (!on)
        {
            if (goal)
            {
                goal = false;
                bam.SetActive(false);
            }
            can.alpha -= UnityEngine.Time.deltaTime * 10;
        }
    }
}
