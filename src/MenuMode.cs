/*
 * The screen the main menu manager is showing or heading to.
 */
public enum MenuMode
{
	MainMenu,
	WaitingLobby,
	Lobby,
	StatsMenu,
	GameOverMenu,
	InGameMenu
}
