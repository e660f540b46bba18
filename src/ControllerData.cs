using UnityEngine;

/// <summary>
/// A data file containing constants used in the player controller.
/// </summary>
public class ControllerData : ScriptableObject
{
    public GameObject CanonObject;

    public GameObject CanonParticles;

    //Sprites to display lives
    public Sprite WaterCaps;
    public Sprite StickyCaps;
    public Sprite BouncyCaps;

    public ReskinData PowerGetReskin_Sticky;
    public ReskinData PowerGetReskin_Bouncy;

    public ParticleSystem ParticlesPlayerScratch;
    public ParticleSystem ParticlesPlayerScratchPaint;
    public ParticleSystem ParticlesPlayerLandPaint;
    public ParticleSystem ParticlesPlayerMucus;
    public ParticleSystem ParticlesWaterGeyser;
    public ParticleSystem ParticlesMucusSwim;
    public ParticleSystem ParticlesDash;
    public ParticleSystem ParticlesWind;

    public GameObject Trail;

    public Animator Reticule;

    public SoundEffect JumpSound;
    public SoundEffect BounceSound;

    /// <summary>
    /// Speeds are in units per second; RunSpeed is the cap reached while running.
    /// </summary>
    public float WalkSpeed = 4;	//Movement speed on the ground.
    public float RunSpeed = 18;	//Running saturation.
    /// <summary>
    /// Multiplier on speed: at 1.4 a run speed of 18 becomes about 25 while sprinting.
    /// </summary>
    public float SprintFactor = 1.4f; //Sprinting speed.
    public float StuckSpeed = 14; //Movement speed when stuck in paint.
    public float AirLossPerSecond = 16; //Slower when jumping
    /// <summary>
    /// Negative because it limits downward velocity.
    /// </summary>
    public float MaxFallSpeed = -40; //Fall speed saturation.
    public float MaxHorizontalSpeed = 30; //Horizontal speed saturation.
    public float AirAddSpeed = 10;	//Acceleration applied to the horizontal speed when the player is in the air.

    /// <summary>
    /// Dead zone: stick input below 0.2 is treated as no input.
    /// </summary>
    public float JoystickMinimum = 0.2f;	//Joystick noise.

    //========== CONTROL =========//	//The player's horizontal control.
    public float GroundControl = 0.06f;	//On the ground.
    public float GroundControlStop = 6;	//The player is at max control when standing still. (don't need a new input to exit the stop state).
    public float StickControl = 10;	//When stuck in paint.
    public float AirControl = 0.06f;	//In the air.
    public float AirControlWind = 3;	//In the wind.
    public float AirControlDelay = 0.08f;	//Time during which the player has full control in the air before he starts to lose some random control (to let him time to press another direction).

	public float SprintAcceleration = 1;

    //========== IMPULSES =========//
    public float JumpImpulse = 16;	//Jump launch from the ground.
    public float JumpHoldImpulse = 40;	//Jump launch from the ground when holding the button.
    public float JumpImpulseX = 10;	//Horizontal boost applied while in the air.
    public float WallJumpImpulse = 18;	//Wall jump from the wall.
    public float WallJumpImpulse_Dash = 25; //Wall jump from the wall when dashing
    public float WallJumpImpulseX = 15;			//Horizontal boost applied while in the air.
    public float WallJumpHoldImpulseX = 30;	//Horizontal boost applied while in the air when goes further wall.
    /// <summary>
    /// Window in seconds during which holding jump keeps adding the hold impulse.
    /// </summary>
    public float JumpHoldDelay = 0.25f;	//Delay before you have to release the button to stop the launch.
    /// <summary>
    /// Coyote time: a jump is still allowed 0.1 s after leaving the ground.
    /// </summary>
    public float JumpNoGroundDelay = 0.1f;	//Delay during which the player is still considered on the ground (to make jumping off edges easier).

    //========== HEAD BUMP =========//
    public float CeilingJumpImpulse = -5; //Vertical launch when the player hits a ceiling in contact with the top his collider.
    /// <summary>
    /// The horizontal speed is multiplied by 0.2 when the player bumps the ceiling.
    /// </summary>
    public float CeilingJumpImpulseXRatio = 0.2f;	//Lose a lot of horizontal speed when bumping into the ceiling.

    //========== DETECTION =========//
    public float GroundMargin = 1.5f;	//Margin around collider in order to still be considered on ground.
    public float WallMargin = 0.2f;	//Margin around collider in order to still be considered touching the wall.
    public float CeilingOffset = 1.4f;	//The player is only considered to hit the ceiling if he is going upwards.

    //========== GEYSERS =========//
    public float GeyserClimbSpeed = 20;	//Launch speed on the y axis when entering geysers.
    public float GeyserOutImpulse = 25;	//Launch speed when getting out of geysers.
    public float AirLossPerSecond_Geyser = 16; //Slower when playing in the water
    public float AirControl_Geyser = 2;				//The horziontal control when the player is playing in the water. 

    //========== BOUNCE =========//
    public float BounceGroundImpulseX = 8;		//Horizontal boost when the player bounces with a Launchers.
    public float BounceGroundImpulseY = 37;		//Vertical boost when the player bounces with a Launchers.
    public float BounceWallImpulseX = 25;		//Horizontal boost when the player bounces with a right (left) side of a Bouncer.
    public float BounceWallImpulseY = 37;		//Vertical boost when the player bounces with a left (right) side of a Bouncer.
    /// <summary>
    /// Horizontal assist from bounces stops once speed reaches this value.
    /// </summary>
    public float BounceXAssistMaxSpeed = 10;	//The player's speed can't be boosted anymore.
    public float BounceCtrlDelay = 0.5f;			//When bouncing, the horizontal control will lambda to zero if you don't press the stick before this time.

	//========== WIND =========//
	public float MaxAirSpeedWind = 40;			//The player will stop accelerate after this speed in the wind.
    public float MaxGroundSpeedWind = 25;		//The player will stop accelerate after this speed in the wind while on the ground.
    public float GroundControlWind = 4;			//When the player is contact with a wind, his horizontal velocity will be almost the wind's speed. Player will still have control to go further away from the wind direction.
    /// <summary>
    /// The wind moves at 90, far above MaxAirSpeedWind, so the player's speed is always capped
    /// first.
    /// </summary>
    public float WindSpeed = 90;				//The player movements are linked to this value.
    public float WindSpeedClampDelay = 0.5f;		//When the player bumps into the wind, his speed will not be reset to zero after this delay.

    //========== CAMERA =========//
    public float CameraDefaultOffset = 5;		//When the player stops making the camera move, the camera sets to this ofset to be right.
    public float CameraDefaultTransitionSpeed = 5;	//The camera is moved automatically during this transition.
    public float CameraResponsiveness = 4;		//The camera movements are proportionnal to the player's velocity. (A faster player means a faster camera).

    //========== SHAKE =========//
    public ShakeCameraParams PowerShakeParameters = new ShakeCameraParams(0.8f, 1, 0.25f, -0.05f);
    public ShakeCameraParams DeathShakeParameters = new ShakeCameraParams(0.5f, 0.3f, 0.25f, 0.02f);

    //========== GUN/TARGET =========//
    public float KeepTargetDelay = 1; //The gun will keep targeting this gameObject after this delay. If still null, the gun will go back to the player's direction.
    /// <summary>
    /// In degrees.
    /// </summary>
    public int TargetMaxAngle = 40;	  //Offset to the default stick velocity. The player still has control over the offset angle.
    public float GunLineScaleFactor = 0.2f; //Apply this factor to the aiming gun reticule.

    //========== DEATH =========//
    public float DeathDelay = 2;
    public float MovingParentSpeedFactor = 0.5f;	//When the parent is a dynamic moving object, apply a factor to the moving speed. Used on the WindWheel.

    //========== INTERACTION =========//
    public float NoStickDelay = 0.1f; //The player tries to cling to the paint while this delay, to let him time to pop from it if he wants.
    public float NoStickDelay_Short = 0.05f;
    public float NoShootDelay = 0.2f; //The player can't shoot for this delay.
    public float WallRemInputDelay = 0.2f; //After jumping from a wall, the player will wait a little before cling it again if the player joystick stays on the wall direction.

    //========== GUN/BULLETS =========//
    public float FireDelayMin = 0.1f; //Time between two bullets when you don't hold the button anymore. (The longer you held it, the long the delay is).
    public float FireDelayMax = 0.5f;

    public float BulletVelocity = 50;
    public float ProjectileAnchor = 1.5f;

    //========== GUN/PROJECTILS =========//
    public float StarShootMinDelay = 0.025f; // Used in Starshoot to increase shoot rate based delay after holding the button.
    public float StarShootMaxDelay = 0.2f;
    public float StarShootDelayDecrease = 0.01f;

	//======= OTHER =======//
	public Color TrailAirColor = new Color(1, 1, 1, 0.1f);
    public float LeaveWallImpulseY = 20; //On some stages, the player will leave the wall with a vertical impulse
    /// <summary>
    /// Negative, pushing the player downwards when leaving a ceiling.
    /// </summary>
    public float LeaveCeilingImpulseY = -10; //On some stages, the player will leave the ceiling with a vertical impulse

}
