/*
 * Holds the flag, name label, button and language id of one language entry, which other code fills
 * and reads.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LanguageItem : MonoBehaviour
{
    [SerializeField]
    public Image Flag;

    [SerializeField]
    public TextMeshProUGUI Name;

    [SerializeField]
    public Button Button;

    public int LanguageId;
}
