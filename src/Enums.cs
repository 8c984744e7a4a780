public enum GAMEPLAYSTATE
{
	READY,
	OBSTACLE,
	SIMULATING,
	ENDGAME,
	STEERING
}

public enum SCORETYPE
{
	AIR,
	FLIP,
	DAMAGE,
	BREAK,
	TEAR,
	VEHICLE
}

public enum GOALTYPE
{
	AIR,
	FLIP,
	METER,
	BONE,
	SAW
}

/// <summary>
/// The int values are the ids of DailyGoalData.
/// </summary>
public enum DAILYGOAL
{
	HOLDAIR,
	MAKEFLIP,
	BREAKBONE,
	HITSAW
}

public enum CAMERAFOLLOWTYPE
{
	NORMAL,
	OBSTACLES
}
