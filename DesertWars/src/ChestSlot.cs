/*
 * Drives one chest slot widget in the main menu. It mirrors the slot state held by the chest slots
 * module, shows the chest icon, the remaining open time and the controls that apply, and routes
 * taps to opening, inspecting or buying chests. Awake injects dependencies and subscribes to slot
 * changes, and Init must then supply the slot index. Update redraws from the cached slotInfo every
 * frame. When a chest newly appears in the slot, a flag is set, and Update turns it into a one-off
 * animation once the main menu is on top with no dialog open.
 */
using DraviBex;
using System.Text;
using DraviBex.Localization;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.UI;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using DesertWars;

public class ChestSlot : MonoBehaviour
{
    [SerializeField]
    private GameObject Plus, Glow, ChestBlock, IsOpening, NotOpening, SpeedUpButton;

    [SerializeField]
    private TextMeshProUGUI OpenTime, TimeLeft;
    [SerializeField]
    private Button SlotButton;

    [SerializeField]
    private Image Icon, Frame;
    [SerializeField]
    private LootboxContentDescription[] ChestInfos;

    [Dependency]
    private ChestSlotsModule _chestSlotsModule;
    [Dependency]
    private DesertWarsChestModule _chestModule;
    [Dependency]
    private Definitions _definitions;

    [Dependency]
    private DraviBex.ServerClientUtils.SharedTime _sharedTime;
    [Dependency]
    private DraviBex.UI.Gui _gui;
    [Dependency]
    private DesertWarsPurchaser _purchaser;

    [SerializeField] private ShaderValueInterpolator _shaderAnimator;
    [SerializeField] private Animator _animator;

    private int slotId;
    /// <summary>
    /// Cached copy of the module's slot state; it is refreshed only in OnSlotsChanged and read
    /// every frame by Update and on click.
    /// </summary>
    private ChestSlotInfo slotInfo;
    /// <summary>
    /// Resolved only when the slot goes from empty to holding a chest; Update relies on it whenever
    /// slotInfo.HasChest is true.
    /// </summary>
    private ChestDef chestDef;

    private Button _speedUpBtn;

    private MainMenuScreen _mainMenuScreen;
    /// <summary>
    /// Set when a chest arrives and cleared only after AnimateNewChest has actually run, so the
    /// animation can wait for the menu to be visible.
    /// </summary>
    private bool needAnimation;

    void Awake()
    {
        // Fills the [Dependency] fields; this must run before the subscription below, which uses
        // one of them.
        ContainerHolder.Container.BuildUp(this);
        _chestSlotsModule.OnSlotsChanged.Subscribe(OnSlotsChanged);
        SlotButton.onClick.AddListener(OnClick);
    }

    /// <summary>
    /// Must be called after Awake, since slotId stays 0 until then; it also finds the owning
    /// MainMenuScreen that Update compares with the GUI's top screen.
    /// </summary>
    public void Init(int _slotId)
    {
        slotId = _slotId;
        _mainMenuScreen = GetComponentInParent<MainMenuScreen>();
        // Loads the initial state right away instead of waiting for the next change event.
        OnSlotsChanged();
    }

    void OnDestroy()
    {
        // Balances the subscription made in Awake so the module stops calling a destroyed
        // component.
        _chestSlotsModule.OnSlotsChanged.Unsubscribe(OnSlotsChanged);
    }

    void OnSlotsChanged()
    {
        // Captured before slotInfo is replaced so that only an empty-to-filled transition counts
        // as a new chest.
        var prevHadChest = slotInfo.HasChest;
        slotInfo = _chestSlotsModule.GetSlotInfo(slotId);
        if (slotInfo.HasChest && !prevHadChest)
        {
            chestDef = _chestModule.GetChestByTag(slotInfo.ChestTag);
            needAnimation = true;
        }
    }

    /// <summary>
    /// Reused every frame so the time text is built without new allocations; its maximum capacity
    /// is also 64, so longer text would make AppendFormat throw.
    /// </summary>
    StringBuilder stringBuilder = new StringBuilder(64, 64);
    void Update()
    {
        Plus.SetActive(!slotInfo.HasChest);

        ChestBlock.SetActive(slotInfo.HasChest);
        if (slotInfo.HasChest)
        {
            Icon.sprite = ChestInfos[chestDef.ChestRarity].Icon;

            // Recomputed every frame from the shared time and subscription state. Example: 1 day,
            // 2 h, 3 min and 4 s left gives "26h 3m 4s".
            var openTimeTimespan = _chestSlotsModule.RemainingToOpenTime(slotId, _sharedTime.Now, _purchaser.IsAnySubscriptionActive());
            // While time remains, IsOpening with SpeedUpButton or NotOpening shows, depending on
            // slotInfo.IsOpening; Glow shows once the remaining time is zero or less.
            IsOpening.SetActive(openTimeTimespan.Ticks > 0 && slotInfo.IsOpening);
            SpeedUpButton.SetActive(openTimeTimespan.Ticks > 0 && slotInfo.IsOpening);
            stringBuilder.Length = 0;
            // Whole hours, days included.
            stringBuilder.AppendFormat("{0}h {1}m {2}s", (int)openTimeTimespan.TotalHours, openTimeTimespan.Minutes, openTimeTimespan.Seconds);
            // The same formatted text feeds both labels.
            OpenTime.SetText(stringBuilder);
            TimeLeft.SetText(stringBuilder);

            NotOpening.SetActive(openTimeTimespan.Ticks > 0 && !slotInfo.IsOpening);
            Glow.SetActive(openTimeTimespan.Ticks <= 0);
        }

        // The new-chest animation is held back while any dialog is visible or another screen is on
        // top; needAnimation stays set until both checks pass.
        if (!_gui.AnyVisibleDialog)
        {
            if (_gui.TopScreen == _mainMenuScreen)
            {
                if (needAnimation)
                {
                    AnimateNewChest();
                    needAnimation = false;
                }
            }
        }

    }


    /// <summary>
    /// A ready chest is opened and its rewards shown, a chest still waiting shows its content info,
    /// and an empty slot opens the chest shop.
    /// </summary>
    void OnClick()
    {
        // Remaining time is recomputed here with the same inputs rather than taken from the last
        // Update.
        if (slotInfo.HasChest && _chestSlotsModule.RemainingToOpenTime(slotId, _sharedTime.Now, _purchaser.IsAnySubscriptionActive()).Ticks <= 0)  // Open the chest
        {
            // The tag is read from the module before TryOpenChest runs, then passed to the popup
            // with the returned rewards.
            var chestTag = _chestSlotsModule.GetSlotInfo(slotId).ChestTag;
            var rewards = SharedLogicCommand.ChestSlotsModule.TryOpenChest(slotId, _purchaser.IsAnySubscriptionActive());
            var chestPopup = _gui.Show<ChestPopupScreen>(GuiScreenType.PopUp);
            chestPopup.ShowRewards(chestTag, rewards);
        }
        else if (slotInfo.HasChest) //View chest content
        {
            var chest = _gui.Show<ChestPopupScreen>(GuiScreenType.PopUp);
            chest.ShowChestInfo(slotId);
        }
        else
        {
            var premiumShopScreen = _gui.Show<PremiumShopScreen>(GuiScreenType.Screen);
            premiumShopScreen.ShowChestsScreen();
        }
    }

    /// <summary>
    /// Same as the empty-slot branch of OnClick, but public.
    /// </summary>
    public void OpenShop()
    {
        var premiumShopScreen = _gui.Show<PremiumShopScreen>(GuiScreenType.Screen);
        premiumShopScreen.ShowChestsScreen();
    }

    /// <summary>
    /// Plays the shader animation and the "NewChest" animator state together; ContextMenu also
    /// makes it callable from the Inspector.
    /// </summary>
    [ContextMenu("Try animate")]
    public void AnimateNewChest()
    {
        _shaderAnimator.DoAnimations();
        _animator.Play("NewChest");
    }
}
