namespace DraviBex.UI
{
	/// <summary>
	/// How a screen is shown. Screen and ShowPlay take the back stack; Standalone, HUD and MapTime
	/// stand apart; every other value is a dialog stacked over the current screen.
	/// </summary>
	public enum GuiScreenType
	{
		Screen,
		ShowPlay,
		Dialog,
		Popup,
		PopUp = Popup,
		Tooltip,
		MiddleScreen,
		TokenPacks,
		Settings,
		DeleteDataDialog,
		AdditionalNotification,
		MatchStatisticScreen,
		Fs,
		Standalone,
		HUD,
		MapTime
	}
}
