/*
 * A click handler that asks the shared settings applier instance to open its settings.
 */
using UnityEngine;

public class MOptionButton : MonoBehaviour
{
    public void Click()
    {
        MSettingApplier._settingApplier.OpenSettingBySomething();
    }
}
