/*
 * Fills the screen-mode and resolution selectors from MSettingApplier's stored strings and
 * Screen.resolutions, and applies choices through Screen.SetResolution. Start runs Refresh, then
 * wires each bar's KeyChangeEvent to SetScreenMode or SetScreenResolution. Every setter stores its
 * key in MSettingApplier and sets Dirty to 2, so Update calls Refresh on the next two frames to
 * rebuild the lists and reselect the stored entries. Resolution keys are "width X height" strings
 * that Refresh formats and the setters parse back by splitting on " X ".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MScreenSettingManager : MonoBehaviour
{
    [SerializeField] MHorizontalMoveButton ScreenModeBar;
    [SerializeField] public MHorizontalMoveButton ScreenResolutionBar;
    /// <summary>
    /// Number of upcoming frames in which Update will still call Refresh.
    /// </summary>
    int Dirty = 0;

    public void Start()
    {
        Refresh();
        ScreenResolutionBar.KeyChangeEvent = SetScreenResolution;
        ScreenModeBar.KeyChangeEvent = SetScreenMode;
        Dirty = 2;
    }

    public void Refresh()
    {
        ScreenModeBar.barDatas = new string[] { "FullScreenWindow", "Windowed" };
        // A stored mode name that matches no case leaves the bar's index as it was.
        switch (MSettingApplier.TempScreenMode)
        {
            case "FullScreenWindow":
                ScreenModeBar.Setidx(0);
                break;
            case "ExclusiveFullScreen":
                ScreenModeBar.Setidx(2);
                break;
            case "Windowed":
                ScreenModeBar.Setidx(1);
                break;
            case "MaximizedWindow":
                ScreenModeBar.Setidx(3);
                break;
            default:
                break;
        }


        List<(int,int)> cachedResolutions;
        List<Resolution> resolutionList = Screen.resolutions.ToList();


        //가로값으로, 값이 다르다면 클래스에 추가 리스트에 추가
        cachedResolutions = new();
        // Screen.resolutions can list the same size several times with different refresh rates;
        // only the first width and height pair is kept, so 1920x1080 at 60 Hz and at 144 Hz become
        // one entry.
        foreach (var resolutionOne in resolutionList)
        {
            if (cachedResolutions.FindIndex(x => x == (resolutionOne.width, resolutionOne.height)) == -1)
            {
                cachedResolutions.Add((resolutionOne.width, resolutionOne.height));
            }

        }

        // Sorts by width, then height, largest first: (2560,1440), (1920,1200), (1920,1080).
        cachedResolutions.Sort((x, y) => 
        {
            if (x.Item1 > y.Item1)
            {
                return -1;
            }
            else if (x.Item1 == y.Item1)
            {
                return x.Item2 > y.Item2 ? -1 : 1 ;
            }
            else
            {
                return 1;
            } 
        } );






        //방금 만든 리스트를 한개씩 돌면서
        //string[]에 넣어줌
        ScreenResolutionBar.barDatas = new string[cachedResolutions.Count];
        for (int idx = 0; idx < cachedResolutions.Count; idx++)
        {
            ScreenResolutionBar.barDatas[idx] = $"{cachedResolutions[idx].Item1} X {cachedResolutions[idx].Item2}";

            // The bar is moved only on an exact string match with the stored resolution; otherwise
            // it keeps its previous index.
            if (MSettingApplier.TempScreenResolution == ScreenResolutionBar.barDatas[idx])
            {
                ScreenResolutionBar.Setidx(idx);
            }
        }
    }


    public void SetScreenMode(string key)
    {
        switch (key)
        {
            case "FullScreenWindow":
                // Keeps the current size and changes only the mode.
                Screen.SetResolution(Screen.width, Screen.height, FullScreenMode.FullScreenWindow);
                break;

            case "ExclusiveFullScreen":

                Screen.SetResolution(Screen.width, Screen.height, FullScreenMode.ExclusiveFullScreen);
                break;

            case "Windowed":
                Screen.SetResolution(Screen.width, Screen.height, FullScreenMode.Windowed);
                break;

            case "MaximizedWindow":

                Screen.SetResolution(Screen.width, Screen.height, FullScreenMode.MaximizedWindow);
                break;

            default:
                break;
        }
        MSettingApplier.TempScreenMode = key;
        Dirty = 2;
    }

    public void SetScreenResolution(string key)
    {
        // "1920 X 1080" splits into "1920" and "1080"; the current fullscreen mode and the main
        // display's refresh rate are kept.
        var size = key.Split(" X ");
        Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), Screen.fullScreenMode, Screen.mainWindowDisplayInfo.refreshRate);
        MSettingApplier.TempScreenResolution = key;
        Dirty = 2;
    }
    /// <summary>
    /// Applies resolution and mode in one call; an unmatched mode skips SetResolution but still
    /// stores both strings.
    /// </summary>
    public void SetScreen(string keyReso, string keyMode)
    {
        var size = keyReso.Split(" X ");
        switch (keyMode)
        {
            case "FullScreenWindow":
                Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), FullScreenMode.FullScreenWindow, Screen.mainWindowDisplayInfo.refreshRate);
                
                break;

            case "ExclusiveFullScreen":
                Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), FullScreenMode.ExclusiveFullScreen, Screen.mainWindowDisplayInfo.refreshRate);
                break;

            case "Windowed":
                Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), FullScreenMode.Windowed, Screen.mainWindowDisplayInfo.refreshRate);
                break;

            case "MaximizedWindow":

                Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), FullScreenMode.MaximizedWindow, Screen.mainWindowDisplayInfo.refreshRate);
                break;

            default:
                break;
        }
        MSettingApplier.TempScreenMode = keyMode;
        MSettingApplier.TempScreenResolution = keyReso;
        Dirty = 2;
    }
    private void Update()
    {
        GetComponentInParent<MSettingApplier>().root.gameObject.SetActive(false);
        GetComponentInParent<MSettingApplier>().root.gameObject.SetActive(true);

        // With Dirty at 2, Refresh runs on this frame and the next, then stops.
        if (Dirty > 0)
        {
            Refresh();
            Dirty--;
        }
            
    }
}
