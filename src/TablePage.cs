/*
 * Page whose only added behaviour is showing or hiding its enemy page button through
 * SetEnemyPageButton.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using static UnityEngine.EventSystems.EventTrigger;

public class TablePage : Page
{
    [SerializeField] private MVirtualButton enemyPageButton;
    public void SetEnemyPageButton(bool active)
    {
        enemyPageButton?.gameObject.SetActive(active);
    }
}
