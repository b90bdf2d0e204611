/*
 * Shows three purchasable token packs for one car or weapon and starts a purchase when a card is
 * tapped. Awake clones three cards from the prefab and wires their buttons. ShowPacksForItemId
 * must run before any card is clicked, because it fills currentPacks, which OnPackClick reads.
 * Buying or closing hides the screen through Gui.
 */
using UnityEngine;
using System.Linq;
using DraviBex.PremiumShop;
using DraviBex.SharedLogic;
using DraviBex.Localization;
using UnityEngine.UI;
using System.Text;
using DraviBex.UI;
using UnityDI;


public class TokenPacksScreen : MonoBehaviour
{
	[Dependency]
	private Rarity rarity;
	[Dependency]
	private LocalizationData _localizationData;
	[Dependency]
	private Purchaser _purchaser;
	[Dependency]
	private Definitions _defs;
	[Dependency]
	private SpritesDatabase _spriteDatabase;
	[Dependency]
	private Gui _gui;

	[SerializeField]
	private Color[] blurRarityColors;

	[SerializeField]
	private Sprite[] tokenBacks;

	[SerializeField] private Button _closeButton;
	[SerializeField] private Button _onTapButton;

	[SerializeField]
	private TokenPackItem prefab;

	private TokenPackItem[] packItems = new TokenPackItem[3];

	/// <summary>
	/// Reused for every label. With capacity and maximum capacity both 64, building a string longer
	/// than 64 characters throws.
	/// </summary>
	private StringBuilder _stringBuilder = new StringBuilder(64, 64);

	private DraviBex.SharedLogic.Modules.BankCardsDef[] currentPacks;
	private string priceFormat = "<color=#74E3E8FF>{0}</color> {1}";
	private void Awake()
	{
		ContainerHolder.Container.BuildUp(this);
		for (int i = 0; i < 3; i++)
		{
			// Clones go under the prefab's parent; id copies i so each button keeps its own index.
			packItems[i] = Instantiate(prefab, prefab.transform.parent);
			var btn = packItems[i].GetComponent<Button>();
			int id = i;
			btn.onClick.AddListener(() =>
				{
					OnPackClick(id);
				}
			);
		}

		prefab.gameObject.SetActive(false);

		var buttons = GetComponentsInChildren<Button>(true);
		foreach (var button in buttons)
		{
			button.onClick.AddListener(() =>
			{
				DarkTonic.MasterAudio.MasterAudio.PlaySound("UiClick");
			});
		}
		_closeButton.onClick.AddListener(Close);
		_onTapButton.onClick.AddListener(Close);
	}

	private void OnDestroy()
	{
		_closeButton.onClick.RemoveAllListeners();
		_onTapButton.onClick.RemoveAllListeners();
	}

	private void Close()
	{
		_gui.Hide(gameObject);
	}

	public void ShowPacksForItemId(string id)
	{
		// Packs are sorted ascending by Amount, so card 0 gets the smallest pack. The loop reads
		// indices 0 to 2, so the item needs at least three bank card defs.
		currentPacks = _defs.BankCardsDefs.Where(p => p.ItemId == id).OrderBy(p => p.Amount).ToArray();

		DraviBex.SharedLogic.Modules.BaseItem def;
		// The id is looked up among cars first, then among weapons.
		def = _defs.CarDefs.FirstOrDefault(c => c.Id == id);
		if (def == null)
		{
			def = _defs.WeaponDefs.FirstOrDefault(w => w.Id == id);
		}

		for (int i = 0; i < 3; i++)
		{
			var pack = packItems[i];

			// Icons grow with the card index: scale 1.0, 1.1 and 1.2 for cards 0, 1 and 2.
			pack.icon.transform.localScale = Vector3.one * (1 + i / 10f);
			pack.icon.sprite = _spriteDatabase.GetSprite(def.Icon);
			// Rarity indexes blurRarityColors, so the array needs an entry for every rarity value.
			pack.blur.color = blurRarityColors[def.Rarity];

			_stringBuilder.Length = 0;
			pack.packAmountText.SetText(_stringBuilder.ConcatFormat("х{0}", currentPacks[i].Amount));
			if (currentPacks[i].FreeAmount > 0)
			{
				_stringBuilder.Length = 0;
				// The plus sign is appended first, so it sits before the localized free-amount
				// text.
				_stringBuilder.Append("+");
				pack.packFreeAmountText.SetText(_stringBuilder.ConcatFormat(_localizationData.Get("n_free"),currentPacks[i].FreeAmount));
			}
			else
			{
				pack.packFreeAmountText.text = string.Empty;
			}
			_stringBuilder.Length = 0;
			// The price string is split on spaces and its first two parts fill priceFormat, so it
			// must contain at least one space.
			var priceParts = _purchaser.GetPriceString(currentPacks[i].Id, 1).Split(' ');
			pack.priceText.SetText(_stringBuilder.ConcatFormat(priceFormat, priceParts[0], priceParts[1]));
		}
	}

	private void OnPackClick(int packId)
	{
		// Starts the purchase for the tapped card's pack and hides the screen at once, without
		// waiting for the result.
		_purchaser.BuyProductID(currentPacks[packId].Id);
		_gui.Hide(gameObject);
	}
}
