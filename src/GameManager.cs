using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;

public class GameManager : MonoBehaviour, CheckpointListener {
	
	public const string TAG_PLAYER = "Player";
	public const string TAG_NOPAINT = "NoPaint";
	public const string TAG_DEADLY = "Deadly";
	public const string TAG_ENEMY = "Enemy";
	public const string TAG_SPLASHER = "Splasher";
	public const string TAG_BASIC = "Basic";
	public const string TAG_GRID = "Grid";
	public const string TAG_BOUNCY = "Bouncy";
	public const string TAG_STICKY = "Sticky";
	public const string TAG_SPEEDY = "Speedy";
	public const string TAG_PAINT_BULLET = "PaintBullet";
	public const string TAG_LASER = "Laser";
	public const string TAG_WIND = "Wind";
	public const string TAG_WATERGEYSER = "WaterGeyser";
	public const string TAG_COLLECTABLE = "Collectable";
	public const string TAG_STARFILLTRIGGER = "StarFillTrigger";
	public const string TAG_NOWIND = "NoWind";
	public const string TAG_NOLINK = "NoLink";
	
	public const string BUTTON_STICKY = "B";
	public const string BUTTON_JUMP = "A_and_Jump";
	public const string BUTTON_WATER = "X";
	public const string BUTTON_BOUNCY = "Y";
	public const string BUTTON_RB = "RB";
	public const string BUTTON_LB = "LB";
	
	public const string BUTTON_BACK = "Reset";
	public const string BUTTON_START = "Start";
	
	public const string LEFTJOY_AXIS_X = "Joypad_Analog_Horizontal";
	public const string LEFTJOY_AXIS_Y = "Joypad_Analog_Vertical";
	
	public const string AXIS_TRIGGERS = "Joypad_Triggers";
	
	public const string DPAD_X = "Joypad_DPad_Horizontal";
	public const string DPAD_Y = "Joypad_DPad_Vertical";
	
	public const string KEYBOARD_LEFT = "Keyboard_Left";
	public const string KEYBOARD_RIGHT = "Keyboard_Right";
	public const string KEYBOARD_UP = "Keyboard_Up";
	public const string KEYBOARD_DOWN = "Keyboard_Down";
	public const string KEYBOARD_RT = "Keyboard_RT";
	public const string KEYBOARD_LT = "Keyboard_LT";
	
	public const float TileRevealSpeed = 15f;
	public const float TilePaintSpeed = 30f;

	public const string SORTINGLAYER_BACKGROUND = "Background";
	public const string SORTINGLAYER_BACKGROUND_NOFOG = "BackgroundNoFog";
	public const string SORTINGLAYER_DEFAULT = "Default";
	public const string SORTINGLAYER_FOREGROUND_PARTICLES = "ForegroundParticles";
	public const string SORTINGLAYER_FOREGROUND_PARTICLES2 = "ForegroundParticles2";
	public const string SORTINGLAYER_FOREGROUND = "Foreground";
	public const string SORTINGLAYER_HUD = "Hud";
	
	public const int TILE_PIXEL_SIZE = 64;
	public const int PIXEL_TO_UNIT = 32;
	
	public const int BLOC_SIZE = 2; // Size of a unit square, in units (matches tile size)
	public const int HALF_BLOC_SIZE = 1;

	private const int MaxSpotPerFrame = 1;

	public static int LAYER_TILE_COLLISIONS;
	public static int LAYER_COLLISIONS;
	public static int LAYER_GRID_COLLISIONS;
	public static int LAYER_TILE_GRID_COLLISIONS;
	public static int LAYER_ENEMIES;
	public static int LAYER_ENEMIES_NOKILL;
	public static int LAYER_STATIC_ENEMIES;
	public static int LAYER_PLAYER;
	public static int LAYER_CROSSABLE;
	public static int LAYER_MUCUS;
	public static int LAYER_GEYSERCAST;
	public static int LAYER_LASER;
	public static int LAYER_AIM_ASSIST;
	public static int LAYER_PLAYERZONE;
	public static int LAYER_TARGETABLE;
	public static int LAYER_COLLECTABLE;
	public static int LAYER_IGNORE_RAYCAST;
	public static int LAYER_SPLASHERS;
	public static int LAYER_LEVELART;

	public static int LM_COLLISIONS;
	public static int LM_COLLISIONS_StaticENEMIES_NO_CROSSABLE_NO_GRID;
	public static int LM_CROSSABLECOLLISIONS;
	public static int LM_COLLISIONS_NO_CROSSABLE;
	public static int LM_COLLISIONS_NO_CROSSABLE_NO_GRID;
	public static int LM_COLLISIONS_NO_CROSSABLE_NO_GRID_StaticENEMIES;
	public static int LM_ENEMIES;
	public static int LM_COLLISIONS_StaticENEMIES_GEYSERCAST_LASER;
	public static int LM_COLLISIONS_PLAYER_AllENEMIES_GEYSERCAST_LASER;
	public static int LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER;
	public static int LM_COLLISIONS_ENEMIES;
	public static int LM_PLAINCOL_PLAYER;
	public static int LM_PLAINCOL_CHARACTERS_PLAYER;
	public static int LM_MUCUS;
	public static int LM_AIMASSIST;
	public static int LM_AIM_OBSTRUCTION;

	public static GameManager Instance;

	public static LockControlType LockControl;
	public static bool ValidationInputLocked;

	public GameData gameData;
	public int gridHeight;
	public int gridWidth;
	public List<Checkpoint> checkPoints;
	int checkpointIndex;
	bool canGotoCheckpoint = true;
	private bool paused;

	float fadeInDuration = 0.3f;

	Collider _collider;
	GameGUI _gameGUI;
	AudioManager _audioManager;
	StarManager _starManager;
	GamepadManager _gamepadManager;
	VictimeManager _victimManager;

	Dictionary<GameObject, Overlay> overlays;
	List<PaintSpot> spotsToPaint;
	int paintedSpotsCount;
	Vector3 zeroToViewport;

	public delegate void OnReset();
	public event OnReset Reset;
	public delegate void OnPaintSpotAdded(Vector3 position, PaintType paintType);
	public event OnPaintSpotAdded PaintSpotAdded;

	public Checkpoint CurrentCheckpoint {
		get {return checkPoints[checkpointIndex]; }
	}

	public bool Paused {
		get { return paused; }
		set {
			paused = value;
			Time.timeScale = paused ? 0 : 1;
		}
	}

	public float Height {
		get { return GetComponent<Collider>().bounds.size.y; }
	}

	public float Width {
		get { return GetComponent<Collider>().bounds.size.x; }
	}

	public Collider Collider {
		get { return _collider; }
	}

	public GameGUI GameGUI {
		get { return _gameGUI; }
	}

	public float FadeInDuration {
		get { return fadeInDuration; }
		set { fadeInDuration = value; }
	}

	public AudioManager AudioManager {
		get { return _audioManager; }
	}

	public StarManager StarManager {
		get { return _starManager; }
	}

	public GamepadManager GamepadManager {
		get { return _gamepadManager; }
	}

	public VictimeManager VictimManager {
		get { return _victimManager; }
	}

	public static CheatMode cheatMode { get; private set; }

	public static bool showFPS { get; private set; }

	public void ResetGame() {
		ResetTweens();
		CleanPaintOverlays();
		Feedback.ClearInstantiatedFeedbacks();

		AudioManager.Reset();
		AudioManager.MusicPitchFadeIn(FadeInDuration);

		Sentinel.AlertedEnemyCount = 0;
		EnemySpawner.AlertedSpawnerCount = 0;
		EnemySpawner.TotalEnemies = 0;

		Reset();
		PlayerController.Instance.ManualReset();
		HUD.Instance.ScreenFadeIn(FadeInDuration);

		spotsToPaint.Clear();
		paintedSpotsCount = 0;

		StopAllCoroutines();
		if(showFPS) {
			StartCoroutine(Coroutine_FPS());
		}
		slowingMotion = false;
		Time.timeScale = 1;
	}

	public void CleanPaintOverlays() {
		Resources.UnloadUnusedAssets();
		foreach(KeyValuePair<GameObject, Overlay> item in overlays) {
			Destroy(item.Value);
		}
		overlays.Clear();
	}

	void ResetTweens() {
		Holoville.HOTween.HOTween.Restart();
	}

	public static void InitializeLayerMasks() {
		LAYER_COLLISIONS = LayerMask.NameToLayer("Collision");
		LAYER_TILE_COLLISIONS = LayerMask.NameToLayer("Tile_Collision");
		LAYER_GRID_COLLISIONS = LayerMask.NameToLayer("GridCollision");
		LAYER_TILE_GRID_COLLISIONS = LayerMask.NameToLayer("Tile_GridCollision");
		LAYER_ENEMIES = LayerMask.NameToLayer("Enemies");
		LAYER_ENEMIES_NOKILL = LayerMask.NameToLayer("Enemies_Nokill");
		LAYER_STATIC_ENEMIES = LayerMask.NameToLayer("StaticEnemy");
		LAYER_PLAYER = LayerMask.NameToLayer(TAG_PLAYER);
		LAYER_CROSSABLE = LayerMask.NameToLayer("CrossableCols");
		LAYER_GEYSERCAST = LayerMask.NameToLayer("GeyserCast");
		LAYER_LASER = LayerMask.NameToLayer(GameManager.TAG_LASER);
		LAYER_AIM_ASSIST = LayerMask.NameToLayer("AimingAssist");
		LAYER_PLAYERZONE = LayerMask.NameToLayer("PlayerZone");
		LAYER_TARGETABLE = LayerMask.NameToLayer("Targetable"); 
		LAYER_COLLECTABLE = LayerMask.NameToLayer(GameManager.TAG_COLLECTABLE);
		LAYER_IGNORE_RAYCAST = LayerMask.NameToLayer("Ignore Raycast");
		LAYER_SPLASHERS = LayerMask.NameToLayer("Splashers");
		LAYER_LEVELART = LayerMask.NameToLayer("LEVEL_ART");
		LAYER_MUCUS = LayerMask.NameToLayer("Mucus");

		LM_COLLISIONS_NO_CROSSABLE_NO_GRID =  (1 << LAYER_COLLISIONS | 1 << LAYER_TILE_COLLISIONS);
		LM_COLLISIONS_StaticENEMIES_NO_CROSSABLE_NO_GRID = LM_COLLISIONS_NO_CROSSABLE_NO_GRID | 1 << LAYER_STATIC_ENEMIES; 
		LM_COLLISIONS_NO_CROSSABLE = LM_COLLISIONS_NO_CROSSABLE_NO_GRID | 1 << LAYER_GRID_COLLISIONS | 1 << LAYER_TILE_GRID_COLLISIONS;
		LM_COLLISIONS = LM_COLLISIONS_NO_CROSSABLE | 1 << LAYER_CROSSABLE;
		LM_CROSSABLECOLLISIONS = (1 << LAYER_GRID_COLLISIONS | 1 << LAYER_TILE_GRID_COLLISIONS | 1 << LAYER_CROSSABLE);
		
		LM_ENEMIES = (1 << LAYER_ENEMIES);
		
		LM_COLLISIONS_ENEMIES = (LM_COLLISIONS | 1 << LAYER_ENEMIES);
		LM_COLLISIONS_NO_CROSSABLE_NO_GRID_StaticENEMIES = LM_COLLISIONS_NO_CROSSABLE_NO_GRID | 1 << LAYER_STATIC_ENEMIES;
		LM_COLLISIONS_StaticENEMIES_GEYSERCAST_LASER = LM_COLLISIONS | 1 << LAYER_STATIC_ENEMIES;
		LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER = (LM_COLLISIONS_StaticENEMIES_GEYSERCAST_LASER | (1 << LAYER_ENEMIES | 1 << LAYER_MUCUS | 1 << LAYER_ENEMIES_NOKILL));
		LM_COLLISIONS_PLAYER_AllENEMIES_GEYSERCAST_LASER = LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER | 1 << LAYER_PLAYER;
		LM_MUCUS = (1 << LAYER_MUCUS);

		LM_PLAINCOL_PLAYER = 1 << LAYER_PLAYER | LM_COLLISIONS_NO_CROSSABLE_NO_GRID;
		LM_PLAINCOL_CHARACTERS_PLAYER = LM_PLAINCOL_PLAYER | 1 << LAYER_SPLASHERS | 1 << LAYER_ENEMIES | 1 << LAYER_ENEMIES_NOKILL | 1 << LAYER_STATIC_ENEMIES | 1 << LAYER_MUCUS;

		LM_AIMASSIST = (1 << LAYER_AIM_ASSIST);
		LM_AIM_OBSTRUCTION = (LM_AIMASSIST | 1 << LAYER_TARGETABLE) | 1 << LAYER_ENEMIES | 1 << LAYER_GEYSERCAST | 1 << LAYER_LASER | LM_COLLISIONS_NO_CROSSABLE_NO_GRID_StaticENEMIES;
	}

	public bool IsLayerInMask(int layer, int layerMask) {
		return layerMask == (layerMask | 1 << layer);
	}

	void Awake() {
		Instance = this;
		Application.targetFrameRate = 60;
		ValidationInputLocked = false;
	
		InitializeLayerMasks();
		
		_collider = GetComponent<Collider>();
		_gameGUI = GetComponent<GameGUI>();
		_audioManager = GetComponent<AudioManager>();
		_victimManager = GetComponent<VictimeManager>();
		_starManager = gameObject.AddComponent<StarManager>();
		_gamepadManager = gameObject.AddComponent<GamepadManager>();

		overlays = new Dictionary<GameObject, Overlay>();
		spotsToPaint = new List<PaintSpot>();

		LockControl = LockControlType.None;

		EnemySpawner.AlertedSpawnerCount = 0;

		Feedback.InstantiatedFeedbacks = new List<GameObject>();
		
		if(!cheatInitialized) {
			cheatMode = gameData.Cheats;
			showFPS = gameData.showFPS;
			cheatInitialized = true;
		}


		if(showFPS) {
			StartCoroutine(Coroutine_FPS());
		}
	}

	void Start() {
		Checkpoint.Register(this);
		HUD.Instance.ScreenFadeInScaledTime(GameGUI.startFadeDuration);
	}

	static bool cheatInitialized = false;
	bool manualCheckpoint = false;

	bool slowingMotion;

	void LateUpdate() {	
		if (!ValidationInputLocked && !HUD.Instance.Fading) {
			if (Input.GetButtonDown(BUTTON_START) || (Paused && Input.GetButtonDown(GameManager.BUTTON_BOUNCY))) {
				if (!Paused) {
					AudioManager.GlobalFadeOut(0.0f, 0.1f);
				}
				else {
					PlayerCamera.Instance.PlayNoEffect();
					AudioManager.GlobalFadeIn(0.5f);
				}
				Paused = !Paused;
				HUD.Instance.Pause(Paused);
			}
		}

		if (Paused) {
			if (Input.GetButtonDown(GameManager.BUTTON_WATER) || Input.GetKeyDown(KeyCode.Backspace)) {
				if(SceneManager.GetActiveScene().buildIndex != Hub.Current) {
					Paused = false;
					SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
					return;
				}
			}
			else if (Input.GetButtonDown(GameManager.BUTTON_STICKY) || Input.GetKeyDown(KeyCode.Escape)) {
				Paused = false;
				if(!Hub.IsLoaded) {
					Hub.Load();
				}
				else {
					MainMenu.Load();
				}
				return;
			}
		}
		zeroToViewport = PlayerCamera.Instance.Camera.WorldToViewportPoint(Vector3.zero);

		PaintWaitingSpots();
		paintedSpotsCount = 0;

		if(!gameData.canCheat) {
			return;
		}
		
		if(Input.GetKeyDown(KeyCode.F)) {
			showFPS = !showFPS;
		}

		if(Input.GetKeyDown(KeyCode.Keypad0)) {
			cheatMode = CheatMode.None;
		}
		if(Input.GetKeyDown(KeyCode.Keypad1)) {
			cheatMode = CheatMode.KeyboardOnly;
		}
		if(Input.GetKeyDown(KeyCode.Keypad2)) {
			cheatMode = CheatMode.Full;
		}

		if(Input.GetKeyDown(KeyCode.M)) {
			AudioManager.ToggleMute();
		}

		if(Input.GetKeyDown(KeyCode.R)) {
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
			return;
		}
		if(Input.GetKeyDown(KeyCode.N)) { //force next level
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex == SceneManager.sceneCountInBuildSettings - 1 ? 0 : SceneManager.GetActiveScene().buildIndex + 1);
			return;
		}
		
		if(cheatMode == CheatMode.None || cheatMode == CheatMode.FlyModeOnly || LockControl != LockControlType.None) {
			return;
		}

		manualCheckpoint = false;

		if(checkPoints.Count > 0) {
			if(canGotoCheckpoint){ 
				if(Input.GetKeyDown(KeyCode.KeypadPlus)) {		
					checkpointIndex++;
					if(checkpointIndex == checkPoints.Count) {
						checkpointIndex = 0;
					}
					manualCheckpoint = true;
					canGotoCheckpoint = false;
					checkPoints[checkpointIndex].ForceValidation();
					PlayerController.Instance.transform.position = checkPoints[checkpointIndex].PlayerPositionNoOffset;
					PlayerCamera.Instance.InstantFocusTarget();
					Essence.CollectAll();
				}
				else if(Input.GetKeyDown(KeyCode.KeypadMinus)) {
					checkpointIndex--;
					if(checkpointIndex == -1) {
						checkpointIndex = checkPoints.Count - 1;
					}
					manualCheckpoint = true;
					canGotoCheckpoint = false;
					checkPoints[checkpointIndex].ForceValidation();
					PlayerController.Instance.transform.position = checkPoints[checkpointIndex].PlayerPositionNoOffset;
					PlayerCamera.Instance.InstantFocusTarget();
					Essence.CollectAll();
				}
			} 
			else if(Input.GetAxisRaw(GameManager.DPAD_X) == 0) {
				canGotoCheckpoint = true;
			}
		}

		if(Input.GetKeyDown(KeyCode.C)) {
			if(Exit.Instance) {
				Exit.Instance.OnGenericTriggerEnter();
			}
		}

		if(Input.GetKey(KeyCode.V)) {
			if(Input.GetKeyDown(KeyCode.Keypad8)) {
				foreach(Splasher splasher in VictimManager.splashers) {
					splasher.Collect();
				}
			}
			else if(Input.GetKeyDown(KeyCode.Keypad2)) {
				foreach(Splasher splasher in VictimManager.splashers) {
					splasher.Rescued = false;
					splasher.AlreadySaved = false;
				}
			}
		}
	}

	public void OnCheckpoint(Checkpoint checkpoint) {
		if(manualCheckpoint || checkpoint == checkPoints[0]) {
			return;
		}
		checkpointIndex = checkPoints.IndexOf(checkpoint);
	}

	void PaintWaitingSpots() {
		if(spotsToPaint.Count == 0 || paintedSpotsCount >= MaxSpotPerFrame) {
			return;
		}

		List<PaintSpot> paintedSpot = new List<PaintSpot>();

		foreach(PaintSpot spot in spotsToPaint) {
			PaintSpot(spot.position, spot.paintType, true);
			paintedSpot.Add(spot);
			if(paintedSpotsCount == MaxSpotPerFrame) {
				break;
			}
		}
	
		foreach(PaintSpot item in paintedSpot) {
			spotsToPaint.Remove(item);
		}

		Debug.Log(spotsToPaint.Count);
	}

	public void PaintSpot(Vector3 contactPos, PaintType paintType, bool forceInstant = false) {
		if(paintType != PaintType.Goldink && paintType != PaintType.BloodPlayer) {
			Collider[] obstructions = Physics.OverlapSphere(contactPos, 0.25f, LM_AIMASSIST);
			foreach (Collider colli in obstructions) {
				if(colli.GetComponent<DirtinkAssist>()) {
					colli.GetComponent<DirtinkAssist>().Use();
				}
			}
		}

		Texture2D paintTexture = (paintType == PaintType.StickyPaint || paintType == PaintType.BouncyPaint) ? gameData.GetPaintTexture() : gameData.GetPaintTextureSmall();
		float pxToUnit = paintTexture.width / GameManager.PIXEL_TO_UNIT;
		Texture2D maskTexture = gameData.GetPaintMaskTexture(paintType);

		Collider[] cols = Physics.OverlapSphere(contactPos, pxToUnit / 2, LM_COLLISIONS);

		if(cols != null) {
			Color transparent = new Color(1, 1, 1, 0);
			Color32 paintColor = gameData.GetPaintColor(paintType);

			foreach(Collider col in cols) {
				SpriteRenderer sr = col.GetComponent<SpriteRenderer>();
				GameObject overlayGameObject = null;

				if(Paintable(col) && sr) {
					if(paintType == PaintType.Goldink) {
						if(Physics.OverlapSphere(contactPos, 0.1f, LM_AIMASSIST).Length == 0) {
							PaintBullet.AddDirtinkAssist(contactPos, col.transform);
						}
					}

					int srWidth = (int)sr.sprite.rect.width;
					int srHeight = (int)sr.sprite.rect.height;

					int x = (int)((contactPos.x - col.bounds.min.x) / col.bounds.size.x * srWidth) - paintTexture.width / 2;
					int y = (int)((contactPos.y - col.bounds.min.y) / col.bounds.size.y * srHeight) - paintTexture.height / 2;
	
					int regionWidth = paintTexture.width;
					int regionHeight = paintTexture.height;

					int spotGridX = Mathf.Max(0, x);
					int spotGridY = Mathf.Max(0, y);

					int spotGridWidth = Mathf.Min(srWidth, x + regionWidth);
					int spotGridHeight = Mathf.Min(srHeight, y + regionHeight);

					if (spotGridX < spotGridWidth && spotGridY < spotGridHeight) {
	
						Color[] pixels = paintTexture.GetPixels(spotGridX > 0 ? 0:-x, spotGridY > 0 ? 0:-y , spotGridWidth - spotGridX, spotGridHeight - spotGridY);
						Color[] maskPixels = maskTexture.GetPixels(spotGridX > 0 ? 0:-x, spotGridY > 0 ? 0:-y , spotGridWidth - spotGridX, spotGridHeight - spotGridY);
						Color[] originalTexturePixels = null;

						bool originalTextureRead = sr.sprite.texture.format == TextureFormat.DXT5;
	
						originalTexturePixels = sr.sprite.texture.GetPixels(spotGridX + (int)sr.sprite.textureRect.x , spotGridY + (int)sr.sprite.textureRect.y, spotGridWidth - spotGridX, spotGridHeight - spotGridY);

						Texture2D overlayTexture;
						Texture2D overlayMask;
						Overlay overlay;
					
						if(!overlays.ContainsKey(col.gameObject)) {
							overlayGameObject = ((GameObject)Instantiate(gameData.PrefabOverlay));
							overlayTexture = new Texture2D(srWidth, srHeight);
							overlayTexture.wrapMode = TextureWrapMode.Clamp;
							overlayMask = new Texture2D(srWidth, srHeight);
							
							int resultSize = srWidth * srHeight;
							Color32[] fillColors = new Color32[resultSize];
							for(int i = 0; i < resultSize; i++) {
								fillColors[i] = transparent;
							}
							
							overlayTexture.SetPixels32(fillColors);
							overlayMask.SetPixels32(fillColors);
							
							overlayGameObject.transform.position = col.bounds.center;
							overlayGameObject.transform.parent = col.transform;
							overlayGameObject.GetComponent<SpriteRenderer>().sprite = Sprite.Create(overlayTexture, new Rect(0, 0, srWidth, srHeight), Vector2.one * 0.5f, GameManager.PIXEL_TO_UNIT);
					
							overlay = ScriptableObject.CreateInstance<Overlay>();
							overlay.Initialize(overlayMask, overlayGameObject);
							overlays.Add(col.gameObject, overlay);
							
							if(originalTextureRead) {
								for(int i = 0; i < originalTexturePixels.Length; i++) {
									if(originalTexturePixels[i].a < 0.1f) {
										pixels[i] = transparent;
									} else if(pixels[i].a == 1) {
										if (originalTexturePixels[i] == Color.black || pixels[i] == Color.black) {
											pixels[i] = Color.black;
										} else {
											pixels[i] = paintColor;
										}
									}
								}
							} else {
								for(int i = 0; i < pixels.Length; i++) {
									if(pixels[i].a == 1) {
										if (originalTexturePixels[i] == Color.black || pixels[i] == Color.black) {
											pixels[i] = Color.black;
										} else {
											pixels[i] = paintColor;
										}
									}
								}
							}
						}
						else {
							overlay = overlays[col.gameObject];
							overlayTexture = overlay.overlayObject.GetComponent<SpriteRenderer>().sprite.texture;
							overlayMask = overlay.maskTexture;
							Color[] overlayPixels = overlayTexture.GetPixels(spotGridX, spotGridY, spotGridWidth - spotGridX, spotGridHeight - spotGridY);
							Color[] overlayMaskPixels = overlayMask.GetPixels(spotGridX, spotGridY, spotGridWidth - spotGridX, spotGridHeight - spotGridY);
							
							if(originalTextureRead) {
								for(int i = 0; i < pixels.Length; i++) {
									if(originalTexturePixels[i].a > 0.1f) {
										if(pixels[i].a == 0 || overlayPixels[i] == paintColor) {
											pixels[i] = overlayPixels[i];
										} else if(pixels[i].a == 1) {
											if (originalTexturePixels[i] == Color.black || pixels[i] == Color.black) {
												pixels[i] = Color.black;
											} else {
												pixels[i] = paintColor;
											}
										}
									} else {
										pixels[i] = transparent;
									}

									if(maskPixels[i].a == 0) {
										maskPixels[i] = overlayMaskPixels[i];
									}
								}
							} else {
								for(int i = 0; i < pixels.Length; i++) {
									if(pixels[i].a == 0 || overlayPixels[i] == paintColor) {
										pixels[i] = overlayPixels[i];
									} else if(pixels[i].a == 1) {
										if (originalTexturePixels[i] == Color.black || pixels[i] == Color.black) {
											pixels[i] = Color.black;
										} else {
											pixels[i] = paintColor;
										}
									}

									if(maskPixels[i].a == 0) {
										maskPixels[i] = overlayMaskPixels[i];
									}
								}
							}
						}

						overlayTexture.SetPixels(spotGridX, spotGridY, spotGridWidth - spotGridX, spotGridHeight - spotGridY, pixels);
						overlayMask.SetPixels(spotGridX, spotGridY, spotGridWidth - spotGridX, spotGridHeight - spotGridY, maskPixels);
						overlayTexture.Apply();
						overlayMask.Apply();
					}
				}
			}

			if(PaintSpotAdded != null) {
				PaintSpotAdded(contactPos, paintType);
			}
		}
	}

	public void PaintWaterRadius(Vector3 contactPos, bool enqueue) {
		Collider[] obstructions = Physics.OverlapSphere(contactPos, 2f*0.75f, LM_AIMASSIST);
		foreach (Collider colli in obstructions) {
			if(colli.GetComponent<DirtinkAssist>()) {
				colli.GetComponent<DirtinkAssist>().Use();
			}
		}

		Texture2D paintTexture = gameData.WaterMask;
		float pxToUnit = paintTexture.width / 2 / GameManager.PIXEL_TO_UNIT;
		
		Collider[] cols = Physics.OverlapSphere(contactPos, pxToUnit, LM_COLLISIONS);
		
		if(cols != null) {
			Color transparent = new Color(1, 1, 1, 0);
			
			foreach(Collider col in cols) {
				if(overlays.ContainsKey(col.gameObject)) {
					SpriteRenderer sr = col.GetComponent<SpriteRenderer>();
					int srWidth = (int)sr.sprite.rect.width;
					int srHeight = (int)sr.sprite.rect.height;
					
					int x = (int)((contactPos.x - col.bounds.min.x) / col.bounds.size.x * srWidth) - paintTexture.width / 2;
					int y = (int)((contactPos.y - col.bounds.min.y) / col.bounds.size.y * srHeight) - paintTexture.height / 2;
					
					int regionWidth = paintTexture.width;
					int regionHeight = paintTexture.height;
					
					int spotGridX = Mathf.Max(0, x);
					int spotGridY = Mathf.Max(0, y);
					
					int spotGridWidth = Mathf.Min(srWidth, x + regionWidth);
					int spotGridHeight = Mathf.Min(srHeight, y + regionHeight);
					
					if (spotGridX < spotGridWidth && spotGridY < spotGridHeight) {
						
						Color[] pixels = paintTexture.GetPixels(spotGridX > 0 ? 0:-x, spotGridY > 0 ? 0:-y , spotGridWidth - spotGridX, spotGridHeight - spotGridY);
						Texture2D overlayTexture = overlays[col.gameObject].overlayObject.GetComponent<SpriteRenderer>().sprite.texture;
						Texture2D overlayMask = overlays[col.gameObject].maskTexture;
						Color[] overlayPixels = overlayTexture.GetPixels(spotGridX, spotGridY, spotGridWidth - spotGridX, spotGridHeight - spotGridY);
						Color[] overlayMaskPixels = overlayMask.GetPixels(spotGridX, spotGridY, spotGridWidth - spotGridX, spotGridHeight - spotGridY);

						for(int i = 0; i < pixels.Length; i++) {
							if(pixels[i] == Color.black) {
								overlayPixels[i] = transparent;
								overlayMaskPixels[i] = transparent;
							}
							else if(pixels[i] != Color.white){
								if(overlayPixels[i] != transparent) {
									overlayPixels[i] = Color.black;
								}
								overlayMaskPixels[i] = transparent;
							}
						}

						overlayTexture.SetPixels(spotGridX, spotGridY, spotGridWidth - spotGridX, spotGridHeight - spotGridY, overlayPixels);
						overlayMask.SetPixels(spotGridX, spotGridY, spotGridWidth - spotGridX, spotGridHeight - spotGridY, overlayMaskPixels);
						overlayTexture.Apply();
						overlayMask.Apply();
					}
				}
			}
		}
	}

	public bool IsOnScreen(Vector3 position) {
		Vector3 positionViewPort = PlayerCamera.Instance.Camera.WorldToViewportPoint(position);
		return positionViewPort.x >= 0.0f && positionViewPort.x <= 1.0f && positionViewPort.y >= 0.0f && positionViewPort.y <= 1.0f;
	}

	public bool IntersectsViewport(Bounds bounds) {
		Vector2 min = PlayerCamera.Instance.Camera.WorldToViewportPoint(bounds.min);
		Vector2 max = PlayerCamera.Instance.Camera.WorldToViewportPoint(bounds.max);
		return Rect.MinMaxRect(min.x, max.y, max.x, min.y).Overlaps(PlayerCamera.Instance.Camera.rect, true);
	}

	public bool IsSphereOnScreen(Vector3 position, float radius) {
		Vector2 positionViewPort = PlayerCamera.Instance.Camera.WorldToViewportPoint(position);
		float distanceToZeroViewport = Vector2.Distance(zeroToViewport, PlayerCamera.Instance.Camera.WorldToViewportPoint(Vector3.right * radius));
		return positionViewPort.x >= (-distanceToZeroViewport) && positionViewPort.x <= 1.0f + distanceToZeroViewport && positionViewPort.y >= (-distanceToZeroViewport) && positionViewPort.y <= 1.0f + distanceToZeroViewport;
	}

	public PaintType GetPaintType(Vector3 posToCheck, float rectWidth, float rectHeight) {
		int[] pixelCount = new int[6]; // ::BG_TYPE::

		Collider[] cols = Physics.OverlapSphere(posToCheck, Mathf.Max(new Vector2(rectWidth, rectHeight).magnitude, 3f), LM_COLLISIONS);
		
		if(cols != null) {
			Texture2D overlayMask = null;
			Color[] matchPixels = null;

			int scaledWidth = (int)(rectWidth * GameManager.PIXEL_TO_UNIT);
			int scaledHeight = (int)(rectHeight * GameManager.PIXEL_TO_UNIT);

			int spotGridX = 0;
			int spotGridY = 0;
			int spotGridWidth = 0;
			int spotGridHeight = 0;
			int expectedPixelsCount = 0;

			foreach(Collider col in cols) {
				if(overlays.ContainsKey(col.gameObject)) {
					overlayMask = overlays[col.gameObject].maskTexture;
					
					spotGridX = (int)((posToCheck.x - col.bounds.min.x) / col.bounds.size.x * overlayMask.width) - scaledWidth / 2;
					spotGridY = (int)((posToCheck.y - col.bounds.min.y) / col.bounds.size.y * overlayMask.height) - scaledHeight / 2;
					spotGridWidth = Mathf.Min(overlayMask.width, spotGridX + scaledWidth);
					spotGridHeight = Mathf.Min(overlayMask.height, spotGridY + scaledHeight);
					spotGridX = Mathf.Max(0, spotGridX);
					spotGridY = Mathf.Max(0, spotGridY);
					
					if (spotGridX < spotGridWidth && spotGridY < spotGridHeight) {
						matchPixels = overlayMask.GetPixels(spotGridX, spotGridY, spotGridWidth - spotGridX, spotGridHeight - spotGridY);
						expectedPixelsCount = matchPixels.Length;
						
						foreach(Color pixel in matchPixels) {
							if(pixel.a != 0) {
								pixelCount[GameData.MaskColorIndices[pixel]]++;
							}
						}
					}
				} else if(col.tag == TAG_BOUNCY || col.tag == TAG_STICKY || col.tag == TAG_SPEEDY) {
					spotGridX = (int)((posToCheck.x - col.bounds.min.x) / col.bounds.size.x * GameManager.TILE_PIXEL_SIZE) - scaledWidth / 2;
					spotGridY = (int)((posToCheck.y - col.bounds.min.y) / col.bounds.size.y * GameManager.TILE_PIXEL_SIZE) - scaledHeight / 2;
					spotGridWidth = Mathf.Min(GameManager.TILE_PIXEL_SIZE, spotGridX + scaledWidth);
					spotGridHeight = Mathf.Min(GameManager.TILE_PIXEL_SIZE, spotGridY + scaledHeight);
					spotGridX = Mathf.Max(0, spotGridX);
					spotGridY = Mathf.Max(0, spotGridY);
					
					if (spotGridX < spotGridWidth && spotGridY < spotGridHeight) {
						expectedPixelsCount = (spotGridWidth - spotGridX) * (spotGridHeight - spotGridY);
						
						if(col.tag == TAG_BOUNCY) {
							pixelCount[(int)PaintType.BouncyPaint] += expectedPixelsCount;
						}
						else if(col.tag == TAG_STICKY) {
							pixelCount[(int)PaintType.StickyPaint] += expectedPixelsCount;
						}
						else {
							pixelCount[(int)PaintType.SpeedyPaint] += expectedPixelsCount;
						}
					}
				}
				
				if(expectedPixelsCount != 0) {
					for(int i = 0; i < 3; i++) {	
						if(pixelCount[i] > gameData.DetectionMinPxelCount || (i == (int)PaintType.BouncyPaint && pixelCount[i] == expectedPixelsCount)) { // ::BG_TYPE::
							return (PaintType)i;
						}
					}
				}
				expectedPixelsCount = 0;
			}
		}
		
		return (pixelCount[3] > gameData.DetectionMinPxelCount ? PaintType.Blood : // ::BG_TYPE::
				pixelCount[4] > gameData.DetectionMinPxelCount ? PaintType.BloodPlayer :
				pixelCount[5] > gameData.DetectionMinPxelCount ? PaintType.Goldink : PaintType.None);
	}

	public static bool IsSticky(PaintType paintType) {
		return paintType == PaintType.StickyPaint;
	}

	public static bool IsSticky(Collider col) {
		return col.tag == TAG_STICKY || col.tag == TAG_SPEEDY;
	}

	public void CreatePaintExplosion(int dropCount, float minSpeed, float maxSpeed, PaintType paintType, GameObject source, Vector3 position, bool randomDirection = true, bool useGravity = true, float angleOffset = 0) {
		Vector3 direction;
		float angleInterval = 360f / dropCount;
		for(int i = 0; i < dropCount; ++i)
		{
			direction = Quaternion.AngleAxis(randomDirection ? Random.Range(0.0f, 360.0f) : angleOffset + (i * angleInterval), Vector3.back) * Vector3.up;
			PaintBullet bullet = Instantiate(gameData.PrefabPaintBullet, position, Quaternion.identity) as PaintBullet;
			bullet.PaintType = paintType;
			bullet.Sender = source;
			bullet.useGravity = useGravity;
			if(paintType == PaintType.BloodPlayer || paintType == PaintType.Blood) {
				bullet.NoTriggerDelay = 0.25f;
			}
			bullet.Launch(direction, Random.Range(minSpeed, maxSpeed));
		}
	}

	public void CreateDirectionalPaintExplosion(int dropCount, float minSpeed, float maxSpeed, PaintType paintType, GameObject source, Vector3 position, Vector3 direction, float angleOffset) {
		for(int i = 0; i < dropCount; ++i)
		{
			PaintBullet bullet = Instantiate(gameData.PrefabPaintBullet, position, Quaternion.identity) as PaintBullet;
			bullet.PaintType = paintType;
			bullet.Sender = source;
			bullet.useGravity = true;
			if(paintType == PaintType.BloodPlayer || paintType == PaintType.Blood) {
				bullet.NoTriggerDelay = 0.25f;
			}
			bullet.Launch(Quaternion.AngleAxis(Random.Range(-angleOffset / 2f, angleOffset / 2f), Vector3.forward) * direction, Random.Range(minSpeed, maxSpeed));
		}
	}

	public Overlay GetOverlay(GameObject obj) {
		if(overlays.ContainsKey(obj)) {
			return overlays[obj];
		}
		return null;
	}

	public void RemoveAttachedOverlay(GameObject obj) {
		if(overlays.ContainsKey(obj)) {
			Destroy(overlays[obj].overlayObject);
			Destroy(overlays[obj]);
			overlays.Remove(obj);
		}
	}

	public bool Paintable(Collider c) {
		return c && (c.tag == TAG_BASIC || c.tag == TAG_GRID);
	}

	public static bool IsTile(GameObject obj) {
		return obj.layer == LAYER_TILE_COLLISIONS || obj.layer == LAYER_TILE_GRID_COLLISIONS;
	}

	public void SlowMotion(float duration, float scale) {
		if(!slowingMotion) {
			StartCoroutine(Coroutine_SlowMotion(duration, scale));
		}
	}

	IEnumerator Coroutine_SlowMotion(float duration, float scale) {
		slowingMotion = true;
		float elapsedTime = 0;
		while(elapsedTime != duration) {
			// The slow motion waits while the game is paused, so it keeps the zero time scale.
			if(paused) {
				yield return null;
				continue;
			}
			elapsedTime = Mathf.Min(elapsedTime + Time.unscaledDeltaTime, duration);
			Time.timeScale = 1 - (1 - scale) * Mathf.Sin(Mathf.PI * (elapsedTime / duration));
			yield return null;
		}
		slowingMotion = false;
	}

	void OnApplicationQuit() {
		gameData.SavePlayerData();
	}

	#region UI Debug

	int fps;

#if UNITY_EDITOR
	public static bool wipLevel = true;
#else
	public static bool wipLevel = false;
#endif
	
	void OnGUI() {
		if(showFPS) {
			gameData.fpsDebugStyle.normal.textColor = fps >= 60 ? Color.green : (fps > 55 ? Color.yellow : Color.red);

			GUI.Box(new Rect(Camera.main.pixelRect.xMin, Camera.main.pixelRect.yMin, 100, 100), fps + " fps", gameData.fpsDebugStyle);
		}

		if(cheatMode == CheatMode.None && wipLevel) {
			GUI.Box(new Rect(Camera.main.pixelRect.xMin + 20, Camera.main.pixelRect.yMax - GameManager.TilePaintSpeed, 200, 100), "WORK IN PROGRESS", gameData.soundDebugStyle);
		}

		if(cheatMode == CheatMode.None || !showFPS) {
			return;
		}

		System.String cheatStr = PlayerController.Instance.cheatFly ? 
		                         "Fly mode ON | Use BACK to cycle powers"
								 : (cheatMode == CheatMode.KeyboardOnly ? 
								    "Cheats : KEYBOARD ONLY" : 
				 						(cheatMode == CheatMode.Full ? 
								    		"Cheats : KEYBOARD + GAMEPAD" : string.Empty));
		
		GUI.Box(new Rect(Camera.main.pixelRect.xMin + 20, Camera.main.pixelRect.yMax - GameManager.TilePaintSpeed, 200, 100), cheatStr, gameData.soundDebugStyle);
	}

	List<float> fpsList;

	IEnumerator Coroutine_FPS() {
		fpsList = new List<float>();
		float elapsedTime = 0;
		while(elapsedTime < 0.5f) {
			fpsList.Add(Time.unscaledDeltaTime);
			elapsedTime += Time.unscaledDeltaTime;
			yield return null;
		}
		fps = (int)(1 / fpsList.Average());
		fpsList.Clear();
		StartCoroutine(Coroutine_FPS());
	}
		


	#endregion
}
