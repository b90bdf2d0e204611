namespace DraviBex.UI
{
	public enum ScreenEvent
	{
		Enable,
		Disable
	}

	/// <summary>Told by the Gui when its screen is shown or hidden.</summary>
	public interface IScreen
	{
		void OnScreenEvent(ScreenEvent evt);
	}
}
