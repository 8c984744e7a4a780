/*
 * Keeps per-category scores for one run. AddScore adds to the category named by its type and
 * recomputes the total as the sum of all six. It then reports the total through OnScoreChange.
 * Reset zeroes everything and reports zero together with the current map's best.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PlayerScore
{
	public int TotalScore;
	public int AirScore;
	public int FlipScore;
	public int DamageScore;
	public int BreakScore;
	public int TearScore;
	public int VehicleScore;


    /// <summary>
    /// Handlers receive the total and a second value: 0 from AddScore, or the map best from Reset.
    /// </summary>
    public event Action<int,int> OnScoreChange;
	
	public void AddScore(int amount, SCORETYPE type)
	{
        switch(type)
        {
            case SCORETYPE.AIR:
                AirScore += amount;
                break;
            case SCORETYPE.FLIP:
                FlipScore += amount;
                break;
            case SCORETYPE.DAMAGE:
                DamageScore += amount;
                break;
            case SCORETYPE.BREAK:
                BreakScore += amount;
                break;
            case SCORETYPE.TEAR:
                TearScore += amount;
                break;
            case SCORETYPE.VEHICLE:
                VehicleScore += amount;
                break;
        }

		// A type matching no case changes no category, yet the total is still recomputed and
		// reported.
		CalTotalScore ();


        if (OnScoreChange != null)
        {
            OnScoreChange.Invoke(TotalScore,0);
        }
	}

	public void Reset()
	{
		TotalScore = 0;
		AirScore = 0;
		FlipScore = 0;
		DamageScore = 0;
		BreakScore = 0;
		TearScore = 0;
		VehicleScore = 0;

        if (OnScoreChange != null)
        {
            OnScoreChange.Invoke(TotalScore, GameData.instance.getMapBest(GameplayController.instance.CurrentMap.MapID));
        }
    }

	void CalTotalScore()
	{
		TotalScore = AirScore + FlipScore + DamageScore + BreakScore + TearScore + VehicleScore;
	}
}
