/// <summary>
/// Holds the game's plain enumerations, from boolean operations and camera transition options to
/// player, paint, medal and progression states, with every value numbered explicitly.
/// </summary>
public enum BoolOperation
{
	Switch = 0,
	ForceTRUE = 1,
	ForceFALSE = 2,
}

public enum CameraTransitionOption
{
	Default = 0,
	OffsetDurationFromDistance = 1,
	DistanceDurationFromOffset = 2,
	NoQuickContraint = 3,
}

public enum CheatMode
{
	None = 0,
	KeyboardOnly = 1,
	Full = 2,
	FlyModeOnly = 3,
}

public enum Enemy
{
	Shooter = 0,
	Goombase = 1,
	Fly = 2,
	FlyShooter = 3,
}

/// <summary>
/// Order matters here: Title compares the saved progression with &gt;= GameProgression.Water, so
/// Water and every later stage count as past that point.
/// </summary>
public enum GameProgression
{
	None = 0,
	Initialized = 1,
	Water = 2,
	Stickink = 3,
	Bouncink = 4,
	Speedink = 5,
	FullFinish = 6,
}

public enum HubDoorState
{
	Locked = 0,
	Unlocked = 1,
	Finished = 2,
}

public enum LockControlType
{
	None = 0,
	NoInputs = 1,
	NoInputsNoCamOffset = 2,
	FreezeAll = 3,
	FreezeAllAndHide = 4,
}

public enum Medal
{
	None = 0,
	Bronze = 1,
	Silver = 2,
	Gold = 3,
}

/// <summary>
/// ARENA and AMBIANCE take 0 and 1, so MUSICn is numbered n + 2.
/// </summary>
public enum MusicLayerID
{
	ARENA = 0,
	AMBIANCE = 1,
	MUSIC0 = 2,
	MUSIC1 = 3,
	MUSIC2 = 4,
	MUSIC3 = 5,
	MUSIC4 = 6,
	MUSIC5 = 7,
	MUSIC6 = 8,
	MUSIC7 = 9,
	MUSIC8 = 10,
	MUSIC9 = 11,
}

public enum PaintType
{
	StickyPaint = 0,
	BouncyPaint = 1,
	SpeedyPaint = 2,
	Blood = 3,
	BloodPlayer = 4,
	Goldink = 5,
	Water = 6,
	AntiWater = 7,
	/// <summary>
	/// None here is 8, the last value, rather than 0.
	/// </summary>
	None = 8,
}

public enum PlayerState
{
	Grounded = 0,
	Jumping = 1,
	Falling = 2,
	StuckToWall = 3,
	StuckToCeiling = 4,
	WallBouncing = 5,
	GroundBouncing = 6,
	Swimming = 7,
	OnGeyser = 8,
	Dead = 9,
}

public enum PositionFreezeType
{
	Manual = 0,
	Auto = 1,
	None = 2,
}

public enum SortMode
{
	ByGameObject = 0,
	ById = 1,
	ByCreationTime = 2,
}

public enum SplasherState
{
	Saved = 0,
	NotSaved = 1,
	AlreadySaved = 2,
	Dead = 3,
}

public enum VortexEffectState
{
	None = 0,
	Half = 1,
	Finish = 2,
}
