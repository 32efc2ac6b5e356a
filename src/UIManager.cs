/*
 * Rewrites the HP and crystal labels every frame from the assigned PlayerStats, so they follow any
 * change without events.
 */
using TMPro;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    [Header("Text elements on the screen")]
    [SerializeField] private TextMeshProUGUI hpText;
    [SerializeField] private TextMeshProUGUI crystalText;

    [Header("Where do we get our data from?")]
    [SerializeField] private PlayerStats playerStats;


    // Update is called once per frame
    void Update()
    {
        // With no PlayerStats assigned, the labels keep whatever text they had.
        if (playerStats != null)
        {
            crystalText.text = string.Format("Crystals: {0}", playerStats.CrystalsCollected);
            hpText.text = string.Format("HP: {0}/{1}", playerStats.CurrentHp, playerStats.MaxHp);
        }
    }
}
