/*
 * Registers the game's achievement watchers with Observer at Start, each given an identifier
 * string plus the count, percentage, level name or level list it checks against.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MagiAchievement : MonoBehaviour
{
    void Start()
    {
		// One list of level names, shared by the finish-all and finish-any-one watchers below.
		string[] l_LevelsW01W02 = { "W01_Waypoint_03-1", "W01_Waypoint_05-1", "W02_Waypoint_04-1", "W02_Waypoint_06-1",
									"W03_Waypoint_03-1", "W03_Waypoint_04-1", "W04_Waypoint_01-1", "W04_Waypoint_02-1" };

		Observer.AddWatcher(new Achievement_Destroy_Enemies("DESTROY_1_ENEMY", 1));
		Observer.AddWatcher(new Achievement_Destroy_Enemies("DESTROY_10_ENEMY", 10));
		Observer.AddWatcher(new Achievement_Destroy_Enemies("DESTROY_25_ENEMY", 25));
		Observer.AddWatcher(new Achievement_Destroy_Enemies("DESTROY_50_ENEMY", 50));
		Observer.AddWatcher(new Achievement_Destroy_Enemies_SameTime("DESTROY_5_IN_A_ROW", 5));

		Observer.AddWatcher(new Achievement_LevelFinish("FINISH_GAME", "Ending"));
		Observer.AddWatcher(new Achievement_LevelFinish("ALL_POWER_UNLOCK", "Activation_BaliseW03-04"));

		Observer.AddWatcher(new Achievement_KeyCube("GET_1_KEYCUBE", 1));
		Observer.AddWatcher(new Achievement_KeyCube("GET_20_KEYCUBE", 20));
		// The all-cubes threshold is SaveSlot_Data.maxMemoryCube, so it follows that constant
		// rather than a literal count.
		Observer.AddWatcher(new Achievement_KeyCube("GET_ALL_KEYCUBE", SaveSlot_Data.maxMemoryCube));

		Observer.AddWatcher(new Achievement_Death("FIRST_DEATH"));
		
		Observer.AddWatcher(new Achievement_GameComplet("COMPLET_25", 25));
		Observer.AddWatcher(new Achievement_GameComplet("COMPLET_50", 50));
		Observer.AddWatcher(new Achievement_GameComplet("COMPLET_75", 75));
		// Unlike the 25, 50 and 75 percent watchers, the 100 percent one also takes the Ending
		// level name.
		Observer.AddWatcher(new Achievement_GameCompletAndLevel("COMPLET_100", 100, "Ending"));

		Observer.AddWatcher(new Achievement_LevelsFinishAll("LEVELS_FINISH_ALL", l_LevelsW01W02));
		// FIRST_DOOR and DOOR_UNDERWOOD are both registered against the same door name,
		// BlockWall_W00-01.
		Observer.AddWatcher(new Achievement_OpenDoor("FIRST_DOOR", "BlockWall_W00-01"));
		Observer.AddWatcher(new Achievement_LevelsFinishOne("FIRST_BONUS", l_LevelsW01W02));
		Observer.AddWatcher(new Achievement_OpenDoor("DOOR_UNDERWOOD", "BlockWall_W00-01"));
		Observer.AddWatcher(new Achievement_OpenDoor("DOOR_DESERT", "BlockWall_W01-02"));
		Observer.AddWatcher(new Achievement_OpenDoor("DOOR_SNOWLAND", "BlockWall_W02-03"));
	}
}
