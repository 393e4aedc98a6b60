/// <summary>
/// The kind of scene MagiManageLevels is showing. The music and the cameras follow it.
/// </summary>
public enum MagiLevelState
{
	None,
	SplashScreen,
	MainMenu,
	WorldMap,
	Level,
	AutoScroll,
	Intro,
	Cinematics
}
