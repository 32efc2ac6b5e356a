/*
 * Counts coins touched by trigger, shows the new total in a text field, plays a sound and destroys
 * the coin object.
 */
using TMPro;
using UnityEngine;

public class PlayerInventory : MonoBehaviour
{
    public int coinsCount;
    public TMP_Text coinsText;

    /// <summary>
    /// Read-only view of coinsCount, though the field itself is public and writable.
    /// </summary>
    public int CoinsCount
    {
        get { return coinsCount; }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Coin") == true)
        {
            coinsCount = coinsCount + 1;
            coinsText.text = coinsCount.ToString();

            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayCoin();
            }

            Destroy(other.gameObject);
        }
    }
}
