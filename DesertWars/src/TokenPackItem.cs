/*
 * Holds the UI references of one token pack card; TokenPacksScreen clones the prefab carrying it
 * and fills these fields for each pack.
 */
using UnityEngine;
using TMPro;

public class TokenPackItem : MonoBehaviour
{
	public UnityEngine.UI.Image icon;
	public GameObject[] backTockens;
	public UnityEngine.UI.Image blur;
	public UnityEngine.UI.Image tokenBack;
	public UnityEngine.UI.Image tokenArrows;
	public UnityEngine.UI.Image tokenTriangle;
	public TextMeshProUGUI packAmountText;
	public TextMeshProUGUI packFreeAmountText;
	public TextMeshProUGUI priceText;
}
