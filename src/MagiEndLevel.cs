using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's end: a trigger that finishes the level when the hero enters it. Finishing hands the
/// world map what it waits for (the level's name and the cubes collected in it), notifies the
/// achievements, then goes back to the world map.
/// </summary>
public class MagiEndLevel : MonoBehaviour
{
	public TransitionCamera.ETransition m_Transition = TransitionCamera.ETransition.None;

	// A level finishes once; its scene is unloaded on the way to the world map.
	private bool m_Finished = false;

	void OnTriggerEnter2D(Collider2D other)
	{
		if (MagiUtils.IsHero(other.gameObject))
		{
			FinishLevel();
		}
	}

	public void FinishLevel()
	{
		if (m_Finished)
			return;
		m_Finished = true;

		string level = gameObject.scene.name;

		// The world map completes this level's waypoint on its next load.
		MagiWorldManager.SetDatas(level);

		// The collected items go to the save when the world map loads.
		List<MagiCollectibles.CollectiblesData> collected = new List<MagiCollectibles.CollectiblesData>();
		foreach (MagiCollectibles collectible in MagiCollectibles.All)
		{
			if (collectible != null && collectible.Collected && collectible.Datas != null)
			{
				collected.Add(new MagiCollectibles.CollectiblesData(collectible.Datas));
			}
		}
		MagiWorldManager.SetCubeToRegister(collected.ToArray());

		Observer.Notify(Observer.AchievementTrigger.LevelFinish, level);

		if (MagiManageLevels.Single != null)
		{
			MagiManageLevels.Single.LoadScene(MagiLevelState.WorldMap, m_Transition);
		}
		else
		{
			Debug.LogWarning("Level " + level + " finished without a MagiManageLevels to load the world map");
		}
	}
}
