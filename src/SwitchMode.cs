/*
 * The screen transition the main menu manager runs each frame; None runs none.
 */
public enum SwitchMode
{
	None,
	SwitchToWaitingLobby,
	SwitchToMenu,
	SwitchToStats,
	SwitchToGameOver,
	SwitchToInGame,
	PromptQuitApplication
}
