/*
 * Plays the reveal sequence for chest rewards. ShowRewards stores the list and restarts the flow,
 * each Claim press shows the next reward card, and after the last card ShowAllRewards fills a
 * scrolling grid with every reward. SetupReward configures the single card for soft currency or
 * item tokens and sets beforeAmount, currentAmount and tokensNeeded. Update turns these every
 * frame into the counter text, the token slider and the ready-to-upgrade marker, interpolated by
 * progressBarValue. The grid reuses a pool of ChestRewardItem instances across showings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DesertWars;
using DraviBex.Localization;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using DraviBex.Utils;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DraviBex;
using UnityEngine.SceneManagement;
using Object = System.Object;


public class RewardsPopupScreen : MonoBehaviour
{
    [Dependency] private MoneyModule _moneyModule;
    [Dependency] private WeaponsModule _weaponsModule;
    [Dependency] private CarsModule _carsModule;
    [Dependency] private LocalizationData _localizationData;
    [Dependency] private Gui _gui;
    [Dependency] private Rarity _rarity;
    [Dependency] private Definitions _definitions;
    [Dependency] private SpritesDatabase _spritesDatabase;

    [SerializeField] private GameObject rewardBlock;
    [SerializeField] private GameObject allRewardsBlock;
    [SerializeField] private GridLayoutGroup allRewardsGrid;
    [SerializeField] private ScrollRect scrollRect;

    [Header("Reward info")]
    [SerializeField] private Slider slider;
    [SerializeField] private TextMeshProUGUI tokensAmount;
    [SerializeField] private TextMeshProUGUI moneyAmount;
    [SerializeField] private TextMeshProUGUI rewardType;
    [SerializeField] private TextMeshProUGUI rewardName;
    [SerializeField] private TextMeshProUGUI lootBoxName;
    [SerializeField] private TextMeshProUGUI nextLevel;
    [SerializeField] private GameObject _readyToUpgrade;

    [Header("Reward card")]
    [SerializeField] private Image _blur;
    [SerializeField] private Image _blurBig;
    [SerializeField] private Image _overlay;
    [SerializeField] private Image _carTokenIcon;
    [SerializeField] private Image _weaponTokenIcon;
    [SerializeField] private Image _softIcon;
    [SerializeField] private Image _border;
    [SerializeField] private TextMeshProUGUI _amount;

    [Header("Buttons")]
    [SerializeField] private Button claimButton;
    [SerializeField] private Button okButton;
    [SerializeField] private Button speedupSmallRewards;


    [SerializeField] private ChestRewardItem rewardItemPrefab;

    /// <summary>
    /// Fraction from 0 to 1 of the count-up from beforeAmount to currentAmount that Update shows;
    /// no method in this class writes it.
    /// </summary>
    [Range(0, 1)][SerializeField] private float progressBarValue;

    private Animator animator;

    private int currentRewardIndex;
    /// <summary>
    /// Divisor in Update for the slider and upgrade marker; these defaults apply only until the
    /// first SetupReward.
    /// </summary>
    private int tokensNeeded = 5;
    private int beforeAmount = 15;
    private int currentAmount = 15;

    private ChestDef _def;
    /// <summary>
    /// Scales the countdown of each 0.4 s wait in ShowAllRewards; the speed-up button raises it to
    /// 5, making each wait about 0.08 s, and WaitAndStart resets it to 1.
    /// </summary>
    private float smallRewardsSpeedFactor = 1;
    
    /// <summary>
    /// Pool of grid items that only grows to the largest reward count seen; surplus items are
    /// hidden rather than destroyed.
    /// </summary>
    List<ChestRewardItem> _smallRewardItems = new List<ChestRewardItem>();
    
    private List<ChestsRewardDef> _rewards;
    
    
    private void Awake()
    {
        ContainerHolder.Container.BuildUp(this);
        animator = GetComponent<Animator>();
        claimButton.onClick.AddListener(Claim);
        okButton.onClick.AddListener(()=>{ Close();});
        speedupSmallRewards.onClick.AddListener(() =>
        {
            smallRewardsSpeedFactor = 5;
        });
    }
    
    public void ShowRewards(ChestDef def, List<ChestsRewardDef> rewards)
    {
        _rewards = rewards;
        _def = def;
        claimButton.gameObject.SetActive(true);
        okButton.gameObject.SetActive(false);
        // Stops any reveal, grid fill or scroll still running from a previous showing before
        // starting over.
        StopAllCoroutines();
        StartCoroutine(WaitAndStart());
    }

    /// <summary>
    /// The first card is set up one frame after the blocks are activated; an empty reward list
    /// throws when the first element is read.
    /// </summary>
    private IEnumerator WaitAndStart()
    {
        rewardBlock.SetActive(true);
        allRewardsBlock.SetActive(false);
        yield return null;
        lootBoxName.text = _localizationData.Get(_def.Name);
        currentRewardIndex = 0;
        smallRewardsSpeedFactor = 1;
        SetupReward(_rewards[0]);
        animator.Play("reward_anim", 0, 0);
    }

    public void Claim()
    {
        // Example with 3 rewards: presses at index 0 and 1 move to cards 1 and 2, and the press at
        // index 2 opens the grid.
        if (currentRewardIndex >= _rewards.Count - 1)
        {
            StartCoroutine(ShowAllRewards());
        }
        else
        {
            currentRewardIndex++;
            SetupReward(_rewards[currentRewardIndex]);
            // Playing from normalized time 0 restarts the card animation even if it is already in
            // that state.
            animator.Play("reward_anim", 0, 0);
        }
    }

    private IEnumerator ShowAllRewards()
    {
        rewardBlock.SetActive(false);
        allRewardsBlock.SetActive(true);
        claimButton.gameObject.SetActive(false);
        speedupSmallRewards.gameObject.SetActive(true);
        scrollRect.enabled = true;
        // Vector2.up is the top of the scroll view, so the grid starts at its first row.
        scrollRect.normalizedPosition = Vector2.up;
        int itemsCount = _smallRewardItems.Count;
        // Creates only the missing items, under the prefab's own parent. Example: with 3 pooled
        // and 5 rewards, 2 are created; with 8 pooled, the loop does not run.
        for (int i = 0; i < _rewards.Count-itemsCount; i++)
        {
            var item = Instantiate(rewardItemPrefab, rewardItemPrefab.transform.parent);
            item.transform.localScale = Vector3.one;
            item.gameObject.SetActive(true);
            _smallRewardItems.Add(item);
        }
        
        // All pooled items are hidden first and then re-shown one per reward, so leftovers from a
        // larger earlier showing stay hidden.
        for (int i = 0; i < _smallRewardItems.Count; i++)
        {
            _smallRewardItems[i].gameObject.SetActive(false);
        }
        
        for (var index = 0; index < _rewards.Count; index++)
        {
            _smallRewardItems[index].gameObject.SetActive(true);
            // True when the player's tokens for that car or weapon reach the next upgrade's price;
            // rewards that are neither, such as soft currency, stay false.
            var upgradeAvailable = false;
            if (_definitions.CarDefDict.ContainsKey(_rewards[index].ItemId))
            {
                upgradeAvailable = _moneyModule.Tokens(_rewards[index].ItemId) >= _carsModule.GetNextOrLastUpgrade(_rewards[index].ItemId).TokenPrice;
            }
            else if (_definitions.WeaponDefDict.ContainsKey(_rewards[index].ItemId))
            {
                upgradeAvailable= _moneyModule.Tokens(_rewards[index].ItemId) >= _weaponsModule.GetNextOrLastUpgrade(_rewards[index].ItemId).TokenPrice;
            }
            _smallRewardItems[index].UpdateReward(_rewards[index], upgradeAvailable);
            // Fires at index 12, 18, 24 and so on; index 0 and 6 do not trigger it.
            if (index > 6 && index % 6 == 0)
            {
                // The scroll starts one frame after the item is shown.
                yield return null;
                StartCoroutine(ScrollDown());
                
            }

            // Each item waits 0.4 s of deltaTime scaled by smallRewardsSpeedFactor, so pressing
            // speed-up mid-fill shortens the remaining waits.
            var timer = 0.4f;
            while (timer > 0)
            {
                yield return null;
                timer -= Time.deltaTime * smallRewardsSpeedFactor;
            }   
        }

        okButton.gameObject.SetActive(true);
        speedupSmallRewards.gameObject.SetActive(false);
        // Scrolling stays enabled only for more than 12 rewards.
        scrollRect.enabled = _rewards.Count > 12;
    }

    private IEnumerator ScrollDown()
    {
        // Moves toward the bottom by a fraction of the remaining distance each frame (deltaTime ×
        // 7) and stops once within 0.01 of it.
        while (scrollRect.normalizedPosition.y > 0.01f)
        {
            scrollRect.normalizedPosition = Vector2.Lerp(scrollRect.normalizedPosition, Vector2.zero, Time.deltaTime * 7);
            yield return null;
        }
    }

    private void SetupReward(ChestsRewardDef reward)
    {
        // All three icons are hidden first and one is re-enabled below. For an ItemType other than
        // "ingame" or "tokens", none is shown and the texts keep the previous reward's values.
        _carTokenIcon.gameObject.SetActive(false);
        _weaponTokenIcon.gameObject.SetActive(false);
        _softIcon.gameObject.SetActive(false);
        if (reward.ItemType == "ingame")
        {
            _softIcon.gameObject.SetActive(true);
            
            var color = Color.white;
            _border.color = color;
            // Color is a struct, so changing alpha here leaves the border opaque white while the
            // blur and overlay get alpha 0.6.
            color.a = 0.6f;
            _blur.color = color;
            _blurBig.color = color;
            _overlay.color = color;
            StringCache.builder.Length = 0;
            StringCache.builder.ConcatFormat("+{0}<sprite name=money_soft>", reward.Amount);
            _amount.SetText(StringCache.builder);
            
            // The count-up treats the current balance as already including this reward. Example: a
            // balance of 1200 with a reward of 200 counts from 1000 to 1200.
            currentAmount = _moneyModule.Ingame;
            beforeAmount = currentAmount - reward.Amount;
            moneyAmount.gameObject.SetActive(true);
            slider.gameObject.SetActive(false);
            
            var  colorOut = color;
            // Multiplying a Color also scales alpha, so alpha is set back to 1; white becomes grey
            // at 0.75.
            colorOut *= 0.75f;
            colorOut.a = 1;
            StringCache.builder.Length = 0;
            StringCache.builder.ConcatFormat("<color=#{0}>{1}", ColorUtils.ColorToHex(colorOut), _localizationData.Get("resource"));
            rewardType.SetText(StringCache.builder);
            StringCache.builder.Length = 0;
            StringCache.builder.ConcatFormat("{0}", _localizationData.Get("bank_inapp"));
            rewardName.SetText(StringCache.builder);
        }
        else if (reward.ItemType == "tokens")
        {
            // The id is looked up among cars first, then weapons; if it matches neither, item is
            // null and the Icon access below throws.
            var item = _definitions.CarDefs.FirstOrDefault((c) => c.Id == reward.ItemId) as BaseItem;
            var isCar = item != null;
            if (!isCar)
            {
                item = _definitions.WeaponDefs.FirstOrDefault(w => w.Id == reward.ItemId);

                var weaponIcon = _spritesDatabase.GetSprite(item.Icon);
                _weaponTokenIcon.gameObject.SetActive(true);
                _weaponTokenIcon.sprite = weaponIcon;
            }
            else
            {
                var carIcon = _spritesDatabase.GetSprite(item.Icon);
                _carTokenIcon.gameObject.SetActive(true);
                _carTokenIcon.sprite = carIcon;
            }

            
            
            // The rarity colour sets the border at full alpha and the blur, overlay and car icon
            // at alpha 0.6.
            var color = _rarity.GetRarity(item.Rarity).Color;
            _border.color = color;
            color.a = 0.6f;
            _blur.color = color;
            _blurBig.color = color;
            _overlay.color = color;
            _carTokenIcon.color = color;
            StringCache.builder.Length = 0;
            StringCache.builder.ConcatFormat("x{0}", reward.Amount);
            _amount.SetText(StringCache.builder);
            // Stays 0 if the id is in neither dictionary.
            var rarity = 0;
            if (_definitions.WeaponDefDict.ContainsKey(reward.ItemId))
            {
                rarity = _definitions.WeaponDefDict[reward.ItemId].Rarity;
            }
            else if (_definitions.CarDefDict.ContainsKey(reward.ItemId))
            {
                rarity = _definitions.CarDefDict[reward.ItemId].Rarity;
            }

            LootboxContentDescription rarityDef = _rarity.GetRarity(rarity);
            var typeColor = rarityDef.Color;
            typeColor *= 0.75f;
            typeColor.a = 1;
            
            // Cars localize their definition's Name, while every other token reward uses the item
            // id itself as the localization key.
            if (_definitions.CarDefDict.ContainsKey(reward.ItemId))
            {
                StringCache.builder.Length = 0;
                StringCache.builder.ConcatFormat("<color=#{0}>{1}", rarityDef.GetHexColor(), _localizationData.Get(_definitions.CarDefDict[reward.ItemId].Name));
                rewardName.SetText(StringCache.builder);
                currentAmount = _moneyModule.Tokens(reward.ItemId);
                beforeAmount = currentAmount - reward.Amount;
                StringCache.builder.Length = 0;
                StringCache.builder.ConcatFormat("<color=#{0}>{1}", ColorUtils.ColorToHex(typeColor), _localizationData.Get(rarityDef.Car));
                rewardType.SetText(StringCache.builder);
                var nextCarUpgrade = _carsModule.GetNextOrLastUpgrade(reward.ItemId);
                // The TokenPrice of the next or last upgrade becomes the slider target, and the
                // label shows that upgrade's Level plus one.
                tokensNeeded = nextCarUpgrade.TokenPrice;
                StringCache.builder.Length = 0;
                StringCache.builder.Concat(nextCarUpgrade.Level + 1);
                nextLevel.SetText(StringCache.builder);
            }
            else
            {
                StringCache.builder.Length = 0;
                StringCache.builder.ConcatFormat("<color=#{0}>{1}", rarityDef.GetHexColor(), _localizationData.Get(reward.ItemId));
                rewardName.SetText(StringCache.builder);
                currentAmount = _moneyModule.Tokens(reward.ItemId);
                beforeAmount = currentAmount - reward.Amount;
                StringCache.builder.Length = 0;
                StringCache.builder.ConcatFormat("<color=#{0}>{1}", ColorUtils.ColorToHex(typeColor), _localizationData.Get(rarityDef.Weapon));
                rewardType.SetText(StringCache.builder);
                var nextWeaponUpgrade = _weaponsModule.GetNextOrLastUpgrade(reward.ItemId);
                tokensNeeded = nextWeaponUpgrade.TokenPrice;
                StringCache.builder.Length = 0;
                StringCache.builder.Concat(nextWeaponUpgrade.Level + 1);
                nextLevel.SetText(StringCache.builder);
            }
            moneyAmount.gameObject.SetActive(false);
            slider.gameObject.SetActive(true);
        }
    }

    private void Close()
    {
        _gui.Hide(gameObject);
    }

    /// <summary>
    /// Example: beforeAmount 3, currentAmount 8, tokensNeeded 10 and progressBarValue 0.5 give 3 +
    /// RoundToInt(2.5) = 5, because halves round to even, so the text reads "5/10". The slider uses
    /// the unrounded 5.5/10 = 0.55. Both texts are written every frame, whichever one is visible.
    /// </summary>
    void Update()
    {
        StringCache.builder.Length = 0;
        StringCache.builder.ConcatFormat("<size=40><sprite name=money_soft></size> {0}", beforeAmount + Mathf.RoundToInt((currentAmount - beforeAmount) * progressBarValue));
        moneyAmount.SetText(StringCache.builder);
        StringCache.builder.Length = 0;
        StringCache.builder.ConcatFormat("{0}/{1}", beforeAmount + Mathf.RoundToInt((currentAmount - beforeAmount) * progressBarValue), tokensNeeded);
        tokensAmount.SetText(StringCache.builder);
        slider.value = Mathf.Clamp01((beforeAmount + (currentAmount - beforeAmount) * progressBarValue) / tokensNeeded);
        // The marker turns on once the interpolated amount reaches tokensNeeded; the slider is
        // clamped to 1, but this comparison is not.
        _readyToUpgrade.SetActiveFast((beforeAmount + (currentAmount - beforeAmount) * progressBarValue) / tokensNeeded >= 1);
    }
}
