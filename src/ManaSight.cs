/*
 * Runs a cooldown ability that shows a mana overlay. Click starts a 30-second sight and a
 * 60-second cooldown, and fades the overlay and the _Mana shader value in. Update counts both
 * timers down, tints the button, and fades everything back out when sight ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ManaSight : MonoBehaviour
{
    private Image _image;
    [SerializeField] private RawImage manaTexture;
    [SerializeField] private GameObject allObj;
    [SerializeField] private Sprite on, off;
    float coolTime;
    float sightTime = -1;
    void Start()
    {
        foreach (var i in allObj.GetComponentsInChildren<Renderer>(true))
        {
            i.material.SetFloat("_Mana", 0);
        }
        _image = GetComponent<Image>();
        coolTime = 0;
        sightTime = -1;
    }

    public void Click()
    {
        if (coolTime > 0) return;
        // 둘 중 하나라도 켜져 있으면 눌러지지 않음

        sightTime = 30;
        // The cooldown outlasts the sight, so the button shows cyan for 30 seconds, then gray for
        // 30, and Click does nothing until the cooldown is over.
        coolTime = 60;

        StartCoroutine(FadeIn());
    }
    IEnumerator FadeIn()
    {
        float dtime = 0f;
        while (dtime <= 1)
        {
            // Rising ten per second, the fade-in takes about a tenth of a second.
            dtime += Time.deltaTime * 10;
            manaTexture.color = new Color(1, 1, 1, dtime);
            foreach (var i in allObj.GetComponentsInChildren<Renderer>(true))
            {
                i.material.SetFloat("_Mana", dtime);
            }
            yield return null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;
        _image.sprite = off;
        _image.color = Color.white;

        if(coolTime>0)
        {
            _image.sprite = off;
            _image.color = Color.gray;
            coolTime -= deltaTime;
        }


        if (sightTime > 0)
        {
            _image.sprite = on;
            _image.color = Color.cyan;
            sightTime -= deltaTime;
        }

        // sightTime rests at -1 when idle. Between 0 and -1 it falls ten per second, so the alpha
        // 1 + sightTime drops from 1 to 0 in about a tenth of a second.
        if (sightTime <= 0 && sightTime> -1)
        {
            sightTime -= Time.deltaTime * 10;
            sightTime = sightTime < -1 ? -1 : sightTime;
            manaTexture.color = new Color(1, 1, 1, 1 + sightTime);
            foreach (var i in allObj.GetComponentsInChildren<Renderer>(true))
            {
                i.material.SetFloat("_Mana", 1 + sightTime);
            }
        }
    }
}
