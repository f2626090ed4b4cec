/*
 * Runs one level of an 8x8 match-three board. It builds the grid of stone sprites, turns pointer
 * clicks into swaps of neighbouring stones, finds runs of three or more, breaks them for points,
 * and lets the stones above fall while pooled stones refill the top. Update drives everything each
 * frame through each stone's scaleUp state and updatePosition flag. The match scan and the fall
 * step run only on frames where no stone is animating, so each cascade settles before the next
 * search. A time bar drains at the sandValue rate and a move counter counts down, while the busy
 * flag blocks input during the countdown, sort, time-over and level-end sequences.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Main : MonoBehaviour {

	/// <summary>
	/// Size of the ring of reusable labels; a sixth label requested while five are still animating
	/// takes over the oldest one.
	/// </summary>
	private const int MAX_MSG_INSTANCES = 5;

	public GameObject pauseControl;
	public GameObject bottomButtons;

	public bool demoMode;

	public exSpriteFont message;
	/// <summary>
	/// Label ring filled in Start: slot 0 is the scene's own message, slots 1 to 4 are clones of
	/// it.
	/// </summary>
	private exSpriteFont[] messages;
    private int messageIndex;

	/* Instances */

	public GameObject stonePrefab;
    public AudioClip stoneSelected;
    public AudioClip stoneMoving;
    public AudioClip stoneMatch;
    public AudioClip stoneMatchAuto;
    public AudioClip stoneBroken;
    public AudioClip stoneHit;
    public AudioClip stoneCombo;
    public Material stoneOverlayMaterial;
    public AudioClip sortSound;

    public GameObject spritePrefab;

	public AudioClip[] countdownAudio;

	public GameObject particlePrefab;

	/* Counters */

	public bool gameoverWarning;
	public AudioClip warningSound;

	public AudioClip gameoverSound;
	public AudioClip timeBonusSound;
	private AudioSource[] audios;

	/* Stones */

	public float stoneShiftX = 0.517f;
	public float stoneShiftY = 0.476f;
	public float stoneScale = 0.3f;
	public float stoneScaleUp = 0.35f;
	
	/// <summary>
	/// Row-major 8x8 grid, index y*8+x, with row 0 at the top. A false entry marks an emptied cell
	/// whose Stone object may already sit in freeStones, so that slot is not treated as on the
	/// board.
	/// </summary>
	private bool[] stoneMatrixEnabled;
	private Stone[] stoneMatrix;
	
	/// <summary>
	/// A false matrixScanned forces a scan on the next idle frame and marks it as the scan right
	/// after a player swap; matrixRescan asks for another scan after stones fell or groups were
	/// found.
	/// </summary>
	private bool matrixScanned;
	private bool matrixRescan;
	
	/// <summary>
	/// Set when a stone finishes its remove animation or an automatic match is found; the next idle
	/// frame then pulls stones down into the empty cells.
	/// </summary>
	private bool shiftStonesDown;
	
	/// <summary>
	/// Position of the top-left cell; the grid, the pointer hit test and the zoom and overlay
	/// stones are all measured from it.
	/// </summary>
	private Transform first;
	
	private bool stoneZoomEnabled;
	/// <summary>
	/// Holds the child renderer transform, not the instantiated root; the root sits at
	/// first.position, so anything parented to stoneZoom.parent shares the grid cells' local
	/// coordinates.
	/// </summary>
	private Transform stoneZoom;
	private SpriteData stoneZoomSprite;
	private Material stoneZoomMaterial;
	
	private Transform stoneOverlay;
	/// <summary>
	/// Index of the stone the player has selected, or -1 when none; the overlay blinks on that cell
	/// and copies its scale.
	/// </summary>
	private int stoneOverlayNumber;
	private SpriteData stoneOverlaySprite;
	
	public float stoneSwapSpeed = 1.1f;
	public float stoneFallingSpeed = 1.8f;
	
	/// <summary>
	/// Stack of stones taken off the board, filled by PushStone and emptied by PopStone, with
	/// freeStonesPos as its top index; 32 slots.
	/// </summary>
	private Stone[] freeStones;
	
	/// <summary>
	/// Twelve sources used in turn so sounds started close together do not cut each other off;
	/// audioSourcePos is the last one used.
	/// </summary>
	private AudioSource[] audioSource;
	private int audioSourcePos;

	/// <summary>
	/// True while a countdown, sort, time-over or level-end sequence runs. Update returns before
	/// the time-over check and pointer handling while it is set, but stone animations and the time
	/// bar keep running.
	/// </summary>
	private bool busy;
	
	/* Counters */

	public static int score = 0;
	public exSpriteFont scoreText;
	
	/// <summary>
	/// Moves left in this level, set to 15 plus level in Start; each successful swap lowers it, and
	/// reaching zero ends the level.
	/// </summary>
	private int counter;
	public exSpriteFont counterText;

	/* Level and counters */

	public static int level;
	public exSpriteFont levelText;
	
	private Transform barTrans;
	/// <summary>
	/// Fraction of the time bar used up. The drawn width is 1 minus this, capped at 1, so the start
	/// value of -0.045 shows a full bar for a few seconds before it shrinks; reaching exactly 1
	/// triggers TimeOver.
	/// </summary>
	private float barScale = -0.045f;

	/// <summary>
	/// Matches since the last swap that the player's own swap did not make; only the first of them
	/// shows the combo label.
	/// </summary>
	private int autoMatchCount;
	
	/* User matchings */

	private int userMatchPos;
	/// <summary>
	/// Group containing the stone the player swapped, found through userMatchPos during the scan;
	/// it is kept apart from chain matches and cleared once scored.
	/// </summary>
	private MatchStones userMatch;
	/// <summary>
	/// Previous frame's animating flag, so OnButton can refuse to sort while stones still move.
	/// </summary>
	private bool lastFrameUpdating;

	/* Audio */
	private AudioSource backgroundChannel;
	
	/* Messages */

	private GameObject door;
	private ParticleEmitter gameoverParticle;
	
	/// <summary>
	/// Shared material of the bar renderer; its red channel starts dark and pulses once the bar is
	/// nearly empty.
	/// </summary>
	private Material timeMaterial;

	private bool nameEntry = false;

	/* Scores */
	public static string defaultName;
	public static ArrayList entries;

	/* Awake */
	[HideInInspector]
	public float sandValue = 0.005f;
	/// <summary>
	/// Sizes are tuned for a 480 pixel tall screen and scaled by the real height, so at 960 pixels
	/// a stoneScale of 0.3 becomes 0.6. Awake then looks up the tagged scene objects and builds the
	/// board, the twelve sound sources and the off-screen zoom and overlay stones.
	/// </summary>
	private void Awake ()
	{

		stoneScale *= Screen.height/480f;
		stoneScaleUp *= Screen.height/480f;

        door = GameObject.FindWithTag("Door");

		timeMaterial = GameObject.FindWithTag("Bar").GetComponentInChildren(typeof(MeshRenderer)).renderer.sharedMaterial;
		timeMaterial.color = new Color(0.5f,0,0,1);
        gameoverParticle = (ParticleEmitter)GameObject.FindWithTag("Particle").GetComponent(typeof(ParticleEmitter));

        backgroundChannel = (AudioSource)GameObject.FindWithTag("Music").GetComponent(typeof(AudioSource));

        barTrans = GameObject.FindWithTag("Bar").transform;
        first = GameObject.FindWithTag("FirstStone").transform;

		audios = (AudioSource[])FindObjectsOfType(typeof(AudioSource));

		// InstantiateStones places the grid at first, which is looked up just above.
		InstantiateStones();

		Transform _auxTrans = new GameObject("AudioSources").transform;
		_auxTrans.parent = transform;
		_auxTrans.localPosition = Vector3.zero;
		audioSource = new AudioSource[12];
		for (int _i = 0; _i < audioSource.Length; _i++) {
			GameObject _auxObj = new GameObject("AudioSource"+(1+_i));
			Transform _auxTransf = _auxObj.transform;
			_auxTransf.parent = _auxTrans;
			_auxTransf.localPosition = Vector3.zero;
			audioSource[_i] = (AudioSource)_auxObj.AddComponent(typeof(AudioSource));
		}
		
		stoneZoom = ((GameObject)Instantiate(stonePrefab)).transform;
		stoneZoom.name = "StoneZoom";
		stoneZoom.parent = transform;
		stoneZoom.position = first.position;
		MeshRenderer _stoneRenderer = (MeshRenderer)stoneZoom.GetComponentInChildren(typeof(MeshRenderer));
		// The zoom stone gets its own copy of the overlay material so its fade leaves the overlay
		// stone alone; the overlay stone keeps the shared material itself.
		stoneZoomMaterial = (Material)Instantiate(stoneOverlayMaterial);
		_stoneRenderer.sharedMaterial = stoneZoomMaterial;
		stoneZoomSprite = (SpriteData)stoneZoom.GetComponent(typeof(SpriteData));
		stoneZoom = _stoneRenderer.transform;
		// Parked away from the board until it is needed.
		stoneZoom.localPosition = new Vector3(-50,-50,-50);
		
		stoneOverlayNumber = -1;
		
		stoneOverlay = ((GameObject)Instantiate(stonePrefab)).transform;
		stoneOverlay.name = "StoneOverlay";
		stoneOverlay.parent = transform;
		stoneOverlay.position = first.position;
		stoneOverlaySprite = (SpriteData)stoneOverlay.GetComponent(typeof(SpriteData));
		_stoneRenderer = (MeshRenderer)stoneOverlay.GetComponentInChildren(typeof(MeshRenderer));
		_stoneRenderer.sharedMaterial = stoneOverlayMaterial;
        stoneOverlay = _stoneRenderer.transform;
		stoneOverlay.localPosition = new Vector3(-50,-50,-50);

		_stoneRenderer = null;

		// Answers to the continue dialog opened in TimeOver arrive through AlertResponse;
		// OnDestroy removes the handler so the event stops calling into this object once the scene
		// unloads.
		EtceteraAndroidManager.alertButtonClickedEvent += AlertResponse;

        pauseControl.SetActive(false);
    }

	void OnDestroy() {
		EtceteraAndroidManager.alertButtonClickedEvent -= AlertResponse;
	}

	/// <summary>
	/// Advances before reading, so the first call after Start returns slot 1, and slot 0 comes
	/// round again four calls later. A label handed out here may still be running an earlier
	/// animation if more than five are in use.
	/// </summary>
	private exSpriteFont GetNextMessage() {

		messageIndex++;
		if (messageIndex == MAX_MSG_INSTANCES) {
			messageIndex = 0;
		}

		return messages[messageIndex];
	}

    /* Start */
    private void Start ()
    {
		// Builds the label ring and fills the counter, score and level texts from the static
		// fields carried over from earlier scenes; level 0 shows as 1 and gives 15 moves.
		messages = new exSpriteFont[MAX_MSG_INSTANCES];
		for (int _i = 1; _i < MAX_MSG_INSTANCES; _i++) {
			messages[_i] = Instantiate(message) as exSpriteFont;
			messages[_i].enabled = false;
		}
		messages[0] = message;
		messages[0].enabled = false;
        counter = 15+level; counterText.text = counter.ToString();
        scoreText.text = score.ToString();
        levelText.text = (1+level).ToString();

		StartCoroutine(StartGame());
    }

    /* Create Stones */
    private void InstantiateStones()
    {
		// Creates the 64 stones under a Stones parent at the first-stone position, each at
		// (x*stoneShiftX, -y*stoneShiftY) with zero scale; scaleUp 2 makes Update grow each one to
		// normal size.
		Transform _gridsTrans = new GameObject("Stones").transform;
		_gridsTrans.parent = transform;
		_gridsTrans.localPosition = first.localPosition;
		_gridsTrans.position = first.position;
		
		Stone _stone;
		stoneMatrixEnabled = new bool[64];
		stoneMatrix = new Stone[64];
		freeStones = new Stone[32];
		for (int _y = 0; _y < 8; _y++) {
			for (int _x = 0; _x < 8; _x++) {
				_stone = new Stone();
				_stone.ID = "simple "+(_y*8+_x);
				_stone.trans = ((GameObject)Instantiate(stonePrefab)).transform;
				_stone.trans.name = "Stone"+(1+_y*8+_x);
				_stone.trans.parent = _gridsTrans;
				_stone.trans.localPosition = new Vector3(_x*stoneShiftX, _y*-stoneShiftY, 0);
				_stone.trans.localScale = Vector3.zero;
				_stone.sprite = (SpriteData)_stone.trans.GetComponentInChildren(typeof(SpriteData));
                // Picks a frame from 0 to 6 that does not complete a run of three with the two
                // stones to the left or the two above. It also rejects matching pairs among the
                // already placed left, above-left, above and above-right neighbours. Each outer
                // retry reruns the inner loops, so the kept value passes all six tests, and since
                // each test rules out at most one frame, no more than six of the seven are ever
                // excluded and the loop ends.
                int _randomSprite;
                do {
                do {
                    do {
                        do {
                            do {
                                do {
                                    _randomSprite = UnityEngine.Random.Range(0, 7);
                                } while (_x > 1 && stoneMatrix[(_y * 8) + _x - 1].sprite.frameNumber == _randomSprite && stoneMatrix[(_y * 8) + _x - 2].sprite.frameNumber == _randomSprite);
                            } while (_y > 1 && stoneMatrix[((_y - 1) * 8) + _x].sprite.frameNumber == _randomSprite && stoneMatrix[((_y - 2) * 8) + _x].sprite.frameNumber == _randomSprite);
                        } while (_x > 0 && _y > 0 && stoneMatrix[((_y - 1) * 8) + _x].sprite.frameNumber == _randomSprite && stoneMatrix[((_y - 1) * 8) + (_x - 1)].sprite.frameNumber == _randomSprite);
                    } while (_x < 7 && _y > 0 && stoneMatrix[((_y - 1) * 8) + _x].sprite.frameNumber == _randomSprite && stoneMatrix[((_y - 1) * 8) + (_x + 1)].sprite.frameNumber == _randomSprite);
                } while (_x > 0 && _y > 0 && stoneMatrix[((_y) * 8) + _x - 1].sprite.frameNumber == _randomSprite && stoneMatrix[((_y - 1) * 8) + (_x - 1)].sprite.frameNumber == _randomSprite);
                } while (_x > 0 && _y > 0 && stoneMatrix[((_y) * 8) + _x - 1].sprite.frameNumber == _randomSprite && stoneMatrix[((_y - 1) * 8) + _x].sprite.frameNumber == _randomSprite);

                _stone.sprite.frameNumber = _randomSprite;
				_stone.scaleUp = 2;
				stoneMatrixEnabled[_y*8+_x] = true;
				stoneMatrix[_y*8+_x] = _stone;
			}
		}

    }

    /* On Button */
    private void OnButton(OnMouseEvents mouseEvent) {

        // Buttons are matched by lowercase id; unknown ids do nothing.
        string buttonID = mouseEvent.id.ToLower();

        if (buttonID.Equals("reset"))
        {
            // Sorting is refused while a sequence runs or stones still moved last frame, since
            // SortTable rebuilds every cell.
            if (!busy && !lastFrameUpdating)
            {
                StartCoroutine(SortTable());
            }
        }
		else if (buttonID.Equals("pause")) {
            // A time scale of 0 freezes WaitForSeconds and the scaled frame times, so the bar,
            // stone animations and running coroutines all stop.
            Time.timeScale = 0;

			pauseControl.SetActive(true);

			bottomButtons.SetActive(false);
		}
		else if (buttonID.Equals("resume")) {
            Time.timeScale = 1;

			bottomButtons.SetActive(true);

			pauseControl.SetActive(false);
		}
		else if (buttonID.Equals("exit")) {

			// busy blocks board input for the rest of the scene, and the time scale is restored
			// because ExitGame waits with WaitForSeconds, which would never finish at 0.
			busy = true;
			
            Time.timeScale = 1;

			bottomButtons.SetActive(true);

            pauseControl.SetActive(false);

			StartCoroutine(ExitGame());
		}
    }

    private IEnumerator StartGame() {

		// The door opening and its two-second wait happen only on the first level; later levels go
		// straight to the countdown.
		if (door != null && level == 0) {
			door.BroadcastMessage("OpenDoor", true, SendMessageOptions.DontRequireReceiver);
			yield return new WaitForSeconds(2);
		}

		StartCoroutine(Countdown());
    }

    private IEnumerator Countdown ()
    {
        // Plays each countdown clip with a label from ShowLabelZoom, whose codes 0 to 3 give
        // Start, 2, 1 and Go!. With damp 1 each label takes about 0.8 s, plus the 0.4 s gap, and
        // input stays off until the last one finishes.
        busy = true;

		exSpriteFont _spriteFont = GetNextMessage();

		Transform _trans = _spriteFont.transform;
		_trans.parent = transform;
		_trans.localPosition = new Vector3(0.72f,0,30);
		_trans.localScale = Vector3.zero;

        for (int _i = 0; _i < countdownAudio.Length; _i++)
        {
			PlaySFX(countdownAudio[_i]);

			yield return StartCoroutine(ShowLabelZoom(_spriteFont, _i, 1, new Vector3(2,2,1)));

			yield return new WaitForSeconds(0.4f);
        }
		
		busy = false;
    }

	private IEnumerator TimeOver()
	{
		// Update starts this when the bar is used up; setting busy before the first yield keeps
		// Update from starting it again next frame. A continue is offered only with at least five
		// collected stars, otherwise the game ends.
		busy = true;
		yield return new WaitForSeconds(0.2f);

		if (Collector.Get() >= 5)
		{
			EtceteraAndroid.showAlert("Time Over", "Do you want to spend\nFive Stars to continue?", "Yes", "No");
		}
		else
		{
		    StartCoroutine(GameOver());
		}
	}

	private void AlertResponse(string button)
	{
		// Yes counts only if Spend(5) succeeds; any other answer or a failed spend ends the game.
		// Continuing restarts the bar at -0.045, resets its colour and the warning flag so the
		// warning can play again, and clears busy.
		if (button.Equals("Yes") && Collector.Spend(5))
		{
			barScale = -0.045f;
			timeMaterial.color = new Color(0.5f,0,0,1);

			audio.Stop();
			gameoverWarning = false;

			busy = false;
		}
		else
		{
			StartCoroutine(GameOver());	
		}
	}

    private IEnumerator GameOver ()
    {
		// Stops the bar and both music channels and submits the score to the leaderboard. It then
		// grows a Game Over label in two phases: toward half size until lerp reaches 0.03 (0.3 s
		// at 0.1 per second), then, with particles on, toward 0.4 until 0.13, another second.
		// After the interstitial call, a second of particles and the door closing, it loads the
		// menu scene.
		busy = true;
		sandValue = 0;
        backgroundChannel.volume = 0;
        backgroundChannel.Stop();
        audio.volume = 0;
        audio.Stop();

		exSpriteFont _spriteFont = GetNextMessage();

		Transform _trans = _spriteFont.transform;
		_trans.parent = transform;
		_trans.localPosition = new Vector3(0.72f,0,30);

		HeyzapLib.submitScore(score.ToString(), score + " points", HeyZapControl.LeaderboardID);

        yield return new WaitForSeconds(0.2f);
		PlaySFX(gameoverSound);

		_trans.localScale = Vector3.zero;

		_spriteFont.text = "Game Over";
		// Labels from the ring may have been left faded by ShowLabelZoom or ShowPoints, so all
		// three colours are made opaque again.
		Color color = _spriteFont.topColor; color.a = 1; _spriteFont.topColor = color;
		color = _spriteFont.botColor; color.a = 1; _spriteFont.botColor = color;
		color = _spriteFont.outlineColor; color.a = 1; _spriteFont.outlineColor = color;
		_spriteFont.enabled = true;

		float lerp = 0;
		do {
			
			_trans.localScale = Vector3.Lerp(_trans.localScale, new Vector3(0.5f,0.5f,0.5f), lerp);
			
			lerp += 0.1f * Time.smoothDeltaTime;
			
			yield return false;
		} while (lerp < 0.03f);

		gameoverParticle.emit = true;

		do {
			
			_trans.localScale = Vector3.Lerp(_trans.localScale, new Vector3(0.4f,0.4f,0.4f), lerp);
			
			lerp += 0.1f * Time.smoothDeltaTime;
			
			yield return false;
		} while (lerp < 0.13f);
		
		InterstitialControl.ShowDoubleAd();

		yield return new WaitForSeconds(1);
		gameoverParticle.emit = false;

		if (door != null) {
			door.BroadcastMessage("CloseDoor", true, SendMessageOptions.DontRequireReceiver);
			yield return new WaitForSeconds(2);
		}
		
        Application.LoadLevel("menu");
		
    }

	private IEnumerator ExitGame ()
	{
		if (door != null) {
			door.BroadcastMessage("CloseDoor", true, SendMessageOptions.DontRequireReceiver);
			yield return new WaitForSeconds(2);
		}
		
		Application.LoadLevel("menu");
	}

    private IEnumerator SortTable()
    {

		// Reshuffles the board: every stone grows and then shrinks away (states 6 and 5), and
		// after half a second every empty cell is refilled from the pool. Each stone then gets a
		// new frame by the same rules as InstantiateStones.
		busy = true;
		
		// Applied for one frame before Update restores the normal rate; at 60 frames per second
		// that is about 0.008 of the bar, roughly 0.76 s of normal drain.
		sandValue = 0.5f;

		PlaySFX(sortSound);

		foreach (Stone _stone in stoneMatrix) {

			if (_stone != null) {
				_stone.scaleUp = 6;
			}
		}

		yield return new WaitForSeconds(0.5f);

		// Cells emptied by a break but not yet refilled take stones from the pool so that every
		// cell holds a stone again.
		for (int _i = 0; _i < stoneMatrixEnabled.Length; _i++) {
			if (!stoneMatrixEnabled[_i]) {
				stoneMatrixEnabled[_i] = true;
				stoneMatrix[_i] = PopStone();
			}
		}

		int _randomSprite;
		for (int _y = 0; _y < 8; _y++) {
			for (int _x = 0; _x < 8; _x++) {
				Stone _stone = stoneMatrix[_y*8+_x];
				_stone.trans.localPosition = new Vector3(_x*stoneShiftX, _y*-stoneShiftY, 0);
				// The z scale holds a start delay for state 7. It begins at -(x+y)*0.1 and rises
				// at 25 per second while x and y stay zero, so stones reappear in a diagonal wave
				// from the top-left; cell (7,7) starts at -1.4 and shows after about 0.056 s.
				_stone.trans.localScale = new Vector3(0,0,(_y+_x)*-0.1f);
                do {
                do {
                    do {
                        do {
                            do {
                                do {
                                    _randomSprite = UnityEngine.Random.Range(0, 7);
                                } while (_x > 1 && stoneMatrix[(_y * 8) + _x - 1].sprite.frameNumber == _randomSprite && stoneMatrix[(_y * 8) + _x - 2].sprite.frameNumber == _randomSprite);
                            } while (_y > 1 && stoneMatrix[((_y - 1) * 8) + _x].sprite.frameNumber == _randomSprite && stoneMatrix[((_y - 2) * 8) + _x].sprite.frameNumber == _randomSprite);
                        } while (_x > 0 && _y > 0 && stoneMatrix[((_y - 1) * 8) + _x].sprite.frameNumber == _randomSprite && stoneMatrix[((_y - 1) * 8) + (_x - 1)].sprite.frameNumber == _randomSprite);
                    } while (_x < 7 && _y > 0 && stoneMatrix[((_y - 1) * 8) + _x].sprite.frameNumber == _randomSprite && stoneMatrix[((_y - 1) * 8) + (_x + 1)].sprite.frameNumber == _randomSprite);
                } while (_x > 0 && _y > 0 && stoneMatrix[((_y) * 8) + _x - 1].sprite.frameNumber == _randomSprite && stoneMatrix[((_y - 1) * 8) + (_x - 1)].sprite.frameNumber == _randomSprite);
                } while (_x > 0 && _y > 0 && stoneMatrix[((_y) * 8) + _x - 1].sprite.frameNumber == _randomSprite && stoneMatrix[((_y - 1) * 8) + _x].sprite.frameNumber == _randomSprite);

                _stone.sprite.frameNumber = _randomSprite;
				_stone.scaleUp = 7;
			}
		}
		
		busy = false;
    }
    
    //Play Sound
    public void PlaySFX (AudioClip sound)
	{
		// Advances to the next source before playing and wraps after the twelfth, so the first
		// sound uses source 1; a new clip replaces whatever that source was playing.
		audioSourcePos++;
		if (audioSourcePos >= audioSource.Length) {
			audioSourcePos = 0;
		}
        audioSource[audioSourcePos].clip = sound;
		audioSource[audioSourcePos].Play();
	}

    /* Play Sound */
    public void PlaySFX(AudioClip sound, float delay)
    {
        // A zero delay plays at once instead of starting a coroutine.
        if (delay == 0) { PlaySFX(sound); return; }

        StartCoroutine(PlaySFXWithDelay(sound, delay));
    }

    private IEnumerator PlaySFXWithDelay(AudioClip sound, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Same round-robin step as PlaySFX, taken after the wait so the source is chosen when the
        // sound starts.
        audioSourcePos++;
        if (audioSourcePos >= audioSource.Length) {
            audioSourcePos = 0;
        }
        audioSource[audioSourcePos].clip = sound;
        audioSource[audioSourcePos].Play();
    }
    
    /* Update */
    private void Update() {

		// While sandValue is positive, the bar advances by that rate per second and the rate is
		// then set to 0.011. A full bar from -0.045 therefore takes about 95 s (1.045 / 0.011),
		// and GameOver and PlayNextLevel stop it by setting 0.
		if (sandValue > 0)
		{
			barScale = Mathf.Min(1, barScale + sandValue * Time.smoothDeltaTime);
			sandValue = 0.011f;
		}
		barTrans.localScale = new Vector3( Mathf.Min(1, 1 - barScale), 1 , 1 );
		// Above 0.9, about nine seconds from the end at the normal rate, the red channel pulses
		// between 0.5 and 1 on a half-second ping-pong and the warning clip starts once.
		if (barScale > 0.9f)
		{
			float _col = 0.5f + Mathf.PingPong(Time.time, 500 * 0.001f);
			timeMaterial.color = new Color(_col,0,0,1);
			if (!gameoverWarning)
			{
				gameoverWarning = true;
				audio.clip = warningSound;
				audio.Play();
			}
		}

		// Becomes true while any stone is breaking, being removed or sliding to its cell;
		// matching, falling and clicks wait for a frame where it stays false.
		bool _updating = false;
		Vector3 _stoneScale = new Vector3(stoneScale,stoneScale,1);
		Vector3 _stoneBigScale = new Vector3(stoneScaleUp,stoneScaleUp,1);
		for (int _py = 0; _py < 8; _py++) {
			for (int _px = 0; _px < 8; _px++) {
				
				int _pos = _py*8+_px;

				if (!stoneMatrixEnabled[_pos])
					continue;

				// scaleUp is a per-stone animation state, and -1 or any unlisted value leaves the
				// stone alone. Most states ease the scale with Lerp, which only approaches its
				// target, so each switches at a threshold short of it and snaps to the exact size.
				switch (stoneMatrix[_pos].scaleUp) {
				// State 7 comes from SortTable and uses the z delay set there; the stone ends at
				// normal size in state -1.
				case 7://Reset Table
					if (stoneMatrix[_pos].trans.localScale.x > (stoneScale - 0.002f)) {
						stoneMatrix[_pos].scaleUp = -1;
						stoneMatrix[_pos].trans.localScale = _stoneScale;
					} else {
						float _vol = stoneMatrix[_pos].trans.localScale.z + 25f * Time.smoothDeltaTime;
						float _sc = _vol < 0 ? 0 : _vol;
						stoneMatrix[_pos].trans.localScale = new Vector3(_sc,_sc,_vol);
					}
					break;
				// States 6 then 5 are the sort's grow-then-vanish: the stone grows until it is
				// 0.04 above normal size, then shrinks to zero.
				case 6://Big
					if (stoneMatrix[_pos].trans.localScale.x > (stoneScale + 0.04f)) {
						stoneMatrix[_pos].scaleUp = 5;
					} else {
						stoneMatrix[_pos].trans.localScale = Vector3.Lerp(stoneMatrix[_pos].trans.localScale, _stoneBigScale, 4f * Time.smoothDeltaTime);
					}
					break;
				case 5://Small
					if (stoneMatrix[_pos].trans.localScale.x < 0.002f) {
						stoneMatrix[_pos].scaleUp = -1;
						stoneMatrix[_pos].trans.localScale = Vector3.zero;
					} else {
						stoneMatrix[_pos].trans.localScale = Vector3.Lerp(stoneMatrix[_pos].trans.localScale, Vector3.zero, 6f * Time.smoothDeltaTime);
					}
					break;
				// State 4 comes from PushStone for matched stones. It shrinks below 0.2, drops a
				// particle effect on the cell's grid position in front of the board, and moves on
				// to state 3.
				case 4://Break
					_updating = true;
					if (stoneMatrix[_pos].trans.localScale.x < 0.2f) {
						stoneMatrix[_pos].scaleUp = 3;
						GameObject _auxObj =(GameObject)Instantiate(particlePrefab);
						_auxObj.transform.parent = stoneZoom.parent;
						_auxObj.transform.localPosition = new Vector3(_px*stoneShiftX, _py*-stoneShiftY,-30);
						_auxObj.SetActive(true);
					} else {
						stoneMatrix[_pos].trans.localScale = Vector3.Lerp(stoneMatrix[_pos].trans.localScale, Vector3.zero, 9f * Time.smoothDeltaTime);
					}
					break;
				// State 3 finishes the shrink, hides the sprite and empties the cell, which is
				// what lets the fall step fill it.
				case 3://Remove
					_updating = true;
					if (stoneMatrix[_pos].trans.localScale.x < 0.005f) {
						stoneMatrix[_pos].scaleUp = -1;
						stoneMatrix[_pos].trans.localPosition = new Vector3(stoneMatrix[_pos].trans.localPosition.x, stoneMatrix[_pos].trans.localPosition.y, 0);
						stoneMatrix[_pos].sprite.Hide();
						stoneMatrixEnabled[_pos] = false;
                        shiftStonesDown = true;
					} else {
						stoneMatrix[_pos].trans.localScale = Vector3.Lerp(stoneMatrix[_pos].trans.localScale, Vector3.zero, 9f * Time.smoothDeltaTime);
					}
					break;
				// State 2 grows a stone in from zero, as set for the board built at start.
				case 2://Smaller to Normal
					if (stoneMatrix[_pos].trans.localScale.x > (stoneScale - 0.002f)) {
						stoneMatrix[_pos].scaleUp = -1;
						stoneMatrix[_pos].trans.localScale = _stoneScale;
					} else {
						stoneMatrix[_pos].trans.localScale = Vector3.Lerp(stoneMatrix[_pos].trans.localScale, _stoneScale, 8f * Time.smoothDeltaTime);
					}
					break;
				// State 1 keeps growing toward the big size and has no exit of its own; the
				// pointer code below moves it to state 0 once the pointer leaves that stone.
				case 1://Bigger
					stoneMatrix[_pos].trans.localScale = Vector3.Lerp(stoneMatrix[_pos].trans.localScale, _stoneBigScale, 5f * Time.smoothDeltaTime);
					break;
				// State 0 returns a big stone to normal size and puts its z back to 0 after the
				// hover lift.
				case 0://Bigger to Normal
					if (stoneMatrix[_pos].trans.localScale.x < (stoneScale + 0.002f)) {
						stoneMatrix[_pos].scaleUp = -1;
						stoneMatrix[_pos].trans.localPosition = new Vector3(stoneMatrix[_pos].trans.localPosition.x, stoneMatrix[_pos].trans.localPosition.y, 0);
						stoneMatrix[_pos].trans.localScale = _stoneScale;
					} else {
						stoneMatrix[_pos].trans.localScale = Vector3.Lerp(stoneMatrix[_pos].trans.localScale, _stoneScale, 8f * Time.smoothDeltaTime);
					}
					break;
				}
				
				// A flagged stone heads for the grid position of the cell it now occupies, one
				// axis at a time with x before y. It moves at stoneFallingSpeed for falls or
				// stoneSwapSpeed for swaps, in units per second, and clamps so it never
				// overshoots; the flags clear only on a frame when it is already in place.
				if (stoneMatrix[_pos].updatePosition) {
					_updating = true;
					Vector3 _trans = stoneMatrix[_pos].trans.localPosition;
					Vector3 _pos2 = new Vector3(_px*stoneShiftX, _py*-stoneShiftY, 0);
					float _damping = (stoneMatrix[_pos].isFalling?stoneFallingSpeed:stoneSwapSpeed) * Time.smoothDeltaTime;
					if (_trans.x < _pos2.x) {
						_trans.x += _damping;
						if (_trans.x > _pos2.x) _trans.x = _pos2.x;
					} else if (_trans.x > _pos2.x) {
						_trans.x -= _damping;
						if (_trans.x < _pos2.x) _trans.x = _pos2.x;
					} else if (_trans.y < _pos2.y) {
						_trans.y += _damping;
						if (_trans.y > _pos2.y) _trans.y = _pos2.y;
					} else if (_trans.y > _pos2.y) {
						_trans.y -= _damping;
						if (_trans.y < _pos2.y) _trans.y = _pos2.y;
					} else {
						stoneMatrix[_pos].updatePosition = false;
						stoneMatrix[_pos].isFalling = false;
					}
					stoneMatrix[_pos].trans.localPosition = _trans;
				}
				
			}
		}
		lastFrameUpdating = _updating;

		//UPDATING DONE
		if (!_updating) {
			//GOT SOMETHING TO UPDATE?
			if (matrixRescan || !matrixScanned) { //SEE IF MATRIX IS OK
				
				// One MatchStones entry is kept per cell. CheckMatch reports the first run of
				// three through a cell, and CheckNewStoneInMatch files the three cells under one
				// group, so crossing runs can end up in the same group.
				matrixRescan = false;
				
				MatchStones[] matrix = new MatchStones[stoneMatrix.Length];
				for (int _py = 0; _py < 8; _py++) {
					for (int _px = 0; _px < 8; _px++) {
						
						int _pos = _py*8+_px;

						if (!stoneMatrixEnabled[_pos])
							continue;

						// Stones still sliding are not matched yet.
						if (stoneMatrix[_pos].updatePosition)
							continue;

						int _match = CheckMatch(_pos);
						switch (_match) {
						case 1: CheckNewStoneInMatch(matrix, _pos, _pos-1, _pos-2); break;
						case 2: CheckNewStoneInMatch(matrix, _pos, _pos+1, _pos+2); break;
						case 3: CheckNewStoneInMatch(matrix, _pos, _pos-8, _pos-16); break;
						case 4: CheckNewStoneInMatch(matrix, _pos, _pos+8, _pos+16); break;
						case 5: CheckNewStoneInMatch(matrix, _pos, _pos-1, _pos+1); break;
						case 6: CheckNewStoneInMatch(matrix, _pos, _pos-8, _pos+8); break;
						}
					}
				}
				
				// Several cells point to the same MatchStones object, so this keeps each group
				// once.
				int _matchNext = 0;
				MatchStones[] _matchs = new MatchStones[matrix.Length];
				foreach (MatchStones _match in matrix) {
					if (_match == null || _match.count == 0)
						continue;
					bool _continue = false;
					for (int _i = 0; _i < _matchNext; _i++)
					{
						if (_matchs[_i] == _match)
						{
							_continue = true;
							break;
						}
					}
					if (_continue) continue;
					_matchs[_matchNext] = _match;
					_matchNext++;
				}
				
				foreach (MatchStones _match in _matchs) {
					
					if (_match == null) {
						continue;
					}
					
					Vector3 _center = _match.GetCenter();
					
					/* Combo */
					if (_match != userMatch)
					{
						autoMatchCount++;

						if (autoMatchCount == 1) {
							exSpriteFont _spriteFont = GetNextMessage();
							
							Transform _trans = _spriteFont.transform;
							_trans.parent = stoneZoom.parent;
							_trans.localPosition = new Vector3(_center.x,_center.y-10,-30);
							_trans.localScale = new Vector3(0.24f,0.24f,1);
						
							_spriteFont.text = "Combo x2";
							
							PlaySFX(stoneCombo);
							
							StartCoroutine(ShowPoints (_spriteFont));
						}
					}
					else
					{
						// The user's group is scored once; clearing it lets later groups count as
						// chains.
						userMatch = null;
					}

					exSpriteFont _spriteFont2 = GetNextMessage();
					
					Transform _trans2 = _spriteFont2.transform;
					_trans2.parent = stoneZoom.parent;
					_trans2.localPosition = new Vector3(_center.x,_center.y,-30);
					_trans2.localScale = new Vector3(0.24f,0.24f,1);

					/* Points */
					switch (_match.count) {
					case 3:
						score += 10;
						scoreText.text = score.ToString();
						
						_spriteFont2.text = "+10";
						
						StartCoroutine(ShowPoints (_spriteFont2));
						break;
					case 4:
						score += 20;
						scoreText.text = score.ToString();
						
						_spriteFont2.text = "+20";

						StartCoroutine(ShowPoints (_spriteFont2));
						break;
					default:
						score += 50;
						scoreText.text = score.ToString();
						_spriteFont2.text = "+50";

						StartCoroutine(ShowPoints (_spriteFont2));
						break;
					}
				}
				
				// matrixScanned is still false on the scan right after a swap, so the
				// automatic-match sound plays only for groups found on later rescans, and those
				// rescans ask for the fall step directly.
				if (matrixScanned && _matchNext > 0) {
					PlaySFX(stoneMatchAuto);
					shiftStonesDown = true;
                }
				matrixScanned = true;
			}
		}

		// Fills empty cells from the bottom row up. Each empty cell takes the nearest enabled
		// stone above it, whose cell is then marked empty so higher gaps look further up, and
		// takes a pooled stone when nothing is left above. matrixRescan makes the board be
		// searched again once the stones land, which is what produces chains.
		if (!_updating && shiftStonesDown) {
			matrixRescan = true;
			shiftStonesDown = false;
			int[] _counterColumn = new int[8];
			int[] _columnSpace = new int[8];
			
			for (int _py = 7; _py >= 0; _py--) {
				for (int _px = 0; _px < 8; _px++) {
					
					int _pos = _py * 8 + _px;
					
					if (stoneMatrixEnabled[_pos])
						continue;

                    bool _match = false;

                    int _next_py = _py;
                    do {
                        _next_py--;

                        if (_next_py < 0) {
                            _match = true;
                            _columnSpace[_px]++;
                            _counterColumn[_px]++;
                            stoneMatrixEnabled[_pos] = enabled;
                            // A pooled stone starts above the board, since rows run down into
                            // negative y: the first new stone in a column goes one cell above row
                            // 0, the second two cells above, which keeps them in order as they
                            // drop. Its frame is random with no run check, so new matches can
                            // form.
                            stoneMatrix[_pos] = PopStone();
                            stoneMatrix[_pos].isFalling = true;
                            stoneMatrix[_pos].updatePosition = true;
                            stoneMatrix[_pos].scaleUp = -1;
                            stoneMatrix[_pos].sprite.frameNumber = UnityEngine.Random.Range(0, 7);
                            stoneMatrix[_pos].trans.localScale = new Vector3(stoneScale, stoneScale, 1);
                            stoneMatrix[_pos].trans.localPosition = new Vector3(_px * stoneShiftX, _counterColumn[_px] * stoneShiftY, 0);
                        } else {
                            int _nextPos = _next_py * 8 + _px;

                            if (stoneMatrixEnabled[_nextPos]) {
                                _match = true;
                                _columnSpace[_px]++;
                                stoneMatrixEnabled[_pos] = enabled;
                                stoneMatrixEnabled[_nextPos] = false;
                                stoneMatrix[_pos] = stoneMatrix[_nextPos];
                                stoneMatrix[_pos].isFalling = true;
                                stoneMatrix[_pos].updatePosition = true;
                                stoneMatrix[_pos].scaleUp = -1;
                            }
                        }
                    } while (!_match);
                }
            }
        }

		// When enabled, the zoom stone grows toward half scale while its alpha fades; below 0.04
		// it is cleared and switched off.
		if (stoneZoomEnabled)
		{
			stoneZoom.localScale = Vector3.Lerp(stoneZoom.localScale, new Vector3(0.5f,0.5f,1), 7f * Time.smoothDeltaTime);
			if (stoneZoomMaterial.color.a > 0.04f) {
				stoneZoomMaterial.color = Color.Lerp(stoneZoomMaterial.color, new Color(0.5f,0.5f,0.5f,0), 7f * Time.smoothDeltaTime);
			} else {
				stoneZoomMaterial.color = Color.clear;
				stoneZoomEnabled = false;
			}
		}

		if (stoneOverlayNumber != -1)
		{
			// The selected stone blinks, with alpha ping-ponging between 0 and 0.7 on the shared
			// overlay material, and the overlay follows its scale.
			stoneOverlayMaterial.color = new Color(0.5f, 0.5f, 0.5f, Mathf.PingPong(Time.time, 700 * 0.001f));
			stoneOverlay.localScale = stoneMatrix[stoneOverlayNumber].trans.localScale;
		}

		// Everything below is the time-over trigger and player input, skipped during sequences.
		if (busy)
			return;
		
		// Exactly 1 is reachable because the bar value is capped with Mathf.Min.
		if (barScale == 1) {
			
			StartCoroutine(TimeOver());
		}

		int _posPressed = -1;
		
		// The pointer is converted to world space relative to the first stone, so cell (x, y)
		// covers a box half a cell on each side of (x*stoneShiftX, -y*stoneShiftY). The stone
		// under the pointer is lifted to z -20; stones above state 2 or still moving cannot be
		// hit.
		Vector2 pos = (Vector2) Camera.main.ScreenToWorldPoint(Input.mousePosition) - (Vector2) first.position;
        for (int _py = 0; _py < 8; _py++) {
            for (int _px = 0; _px < 8; _px++) {
                
                int _pos = _py * 8 + _px;
                if (stoneMatrix[_pos].scaleUp > 2)
					continue;
				if (!stoneMatrix[_pos].updatePosition && !stoneMatrix[_pos].isFalling && pos.y > (_py*-stoneShiftY)-(stoneShiftY*0.5f) && pos.y < (_py*-stoneShiftY)+(stoneShiftY*0.5f) && pos.x > (_px*stoneShiftX)-(stoneShiftX*0.5f) && pos.x < (_px*stoneShiftX)+(stoneShiftX*0.5f) ) {
					stoneMatrix[_pos].trans.localPosition = new Vector3(stoneMatrix[_pos].trans.localPosition.x, stoneMatrix[_pos].trans.localPosition.y, -20);
					_posPressed = _pos;
				} else if (stoneMatrix[_py*8+_px].scaleUp == 1) {
					stoneMatrix[_pos].scaleUp = 0;
				}
            }
        }
		
		if (Input.GetMouseButtonDown(0) && _posPressed != -1 && !_updating ) {
			
			PlaySFX(stoneSelected);
			
			pos = stoneMatrix[_posPressed].trans.localPosition;
			stoneZoomSprite.frameNumber = stoneMatrix[_posPressed].sprite.frameNumber;
			// A click next to the selected stone, left or right in the same row or one row up or
			// down, tries a swap; any other click moves the selection to the clicked stone.
			if (stoneOverlayNumber != -1 && ((_posPressed == stoneOverlayNumber+1 || _posPressed == stoneOverlayNumber-1) && _posPressed / 8 == stoneOverlayNumber / 8 || _posPressed == stoneOverlayNumber+8 || _posPressed == stoneOverlayNumber-8)) {
				// The array swap comes first so CheckMatch sees the new layout. The pressed cell
				// is checked first, then the selected one, and whichever matches goes into
				// userMatchPos so the scan can find the player's group.
				SwapStones(stoneOverlayNumber, _posPressed);

				int _pos = CheckMatch(_posPressed);
				if (_pos == 0)
				{
					_pos = CheckMatch(stoneOverlayNumber);
					if (_pos != 0)
					{
						userMatchPos = stoneOverlayNumber;
					}
				}
				else
				{
					userMatchPos = _posPressed;
				}
				
				// Without a match the array swap is undone before any stone has moved on screen,
				// and the clicked stone becomes the selection.
				if (_pos == 0) {
					SwapStones(stoneOverlayNumber, _posPressed);
					
					stoneOverlay.localPosition = new Vector3(pos.x, pos.y, -30);
					stoneOverlay.localScale = stoneMatrix[_posPressed].trans.localScale;
                    stoneOverlaySprite.frameNumber = stoneZoomSprite.frameNumber;
					stoneOverlayNumber = _posPressed;
				} else {
					
					// Each successful swap costs a move; at zero the level ends, and in demo mode
					// at the third level it ends with game over instead of the map.
					counter--;
					if (counter < 1)
					{
                        if (demoMode && level == 2)
                        {
                            StartCoroutine(GameOver());
                        }
						else
                        {
                            StartCoroutine(PlayNextLevel());
                        }
					}
					counterText.text = counter.ToString();
					
                    autoMatchCount = 0;

					PlaySFX(stoneMoving);
					PlaySFX(stoneMatch, 0.5f);
					
					// Both stones start sliding to their new cells, and clearing matrixScanned
					// makes the next idle frame search the board.
					matrixScanned = false;
					stoneMatrix[stoneOverlayNumber].updatePosition = true;
					stoneMatrix[_posPressed].updatePosition = true;
					
					stoneOverlayNumber = -1;
					stoneOverlay.localPosition = new Vector3(-50,-50,-50);
				}

				
			} else {
				
				stoneOverlay.localPosition = new Vector3(pos.x, pos.y, -30);
				stoneOverlay.localScale = stoneMatrix[_posPressed].trans.localScale;
                stoneOverlaySprite.frameNumber = stoneZoomSprite.frameNumber;
				stoneOverlayNumber = _posPressed;
			}
			
		}
	}

	private IEnumerator PlayNextLevel ()
	{
		// Stops the bar, gives Map.level the index of the level just finished and raises the
		// static level. A bar under 0.9 earns a time bonus: 300 under 0.3, 200 under 0.6 and 100
		// otherwise, each with its label, before the score is submitted and the map scene loads.
		busy = true;
		
		sandValue = 0;

		Map.level = level;

		level ++;
		yield return new WaitForSeconds(1);

		exSpriteFont _spriteFont = GetNextMessage();
		Transform _trans = _spriteFont.transform;
		_trans.parent = transform;
		_trans.localPosition = new Vector3(0.72f,6,20);

		if (barScale < 0.9f) {
			PlaySFX(timeBonusSound);
			StartCoroutine(ShowLabelZoom(_spriteFont, 10, 0.2f, new Vector3(0.9f,0.9f,1)));

			exSpriteFont _spriteFont2 = GetNextMessage();
			Transform _trans2 = _spriteFont2.transform;
			_trans2.parent = transform;
			_trans2.localPosition = new Vector3(0.72f,-7.5f,20);

			if (barScale < 0.3f) {
				score += 300;
				scoreText.text = score.ToString();

				yield return StartCoroutine(ShowLabelZoom(_spriteFont2, 13, 0.2f, Vector3.one));
			} else if (barScale < 0.6f) {
				score += 200;
				scoreText.text = score.ToString();

				yield return StartCoroutine(ShowLabelZoom(_spriteFont2, 12, 0.2f, Vector3.one));
			} else {
				score += 100;
				scoreText.text = score.ToString();

				yield return StartCoroutine(ShowLabelZoom(_spriteFont2, 11, 0.2f, Vector3.one));
			}
		}

		HeyzapLib.submitScore(score.ToString(), score + " points", HeyZapControl.LeaderboardID);
		
		yield return new WaitForSeconds(1);
		
		Application.LoadLevel("map");
	}

	void ScoreReported(bool success)
	{
	}
	
	private IEnumerator ShowLabelZoom (exSpriteFont spriteFont, int frame, float damp, Vector3 scale)
	{
		// Sets the text from a numeric code, with a fallback text showing the code for unknown
		// ones. It grows the label toward 0.4 of scale while _lerp climbs to 0.1, then fades it
		// while _lerp2 climbs to 0.1, both at 0.35 times damp per second; with damp 0.2 each phase
		// lasts about 1.4 s, with damp 1 about 0.29 s.
		Transform _trans = spriteFont.transform;
		_trans.localScale = Vector3.zero;
		yield return new WaitForSeconds(0.2f);

		switch(frame)
		{
		case 0: spriteFont.text = "Start"; break;
		case 1: spriteFont.text = "2"; break;

		case 2: spriteFont.text = "1"; break;

		case 3: spriteFont.text = "Go!"; break;

		case 4: spriteFont.text = "+10"; break;
		case 5: spriteFont.text = "+20"; break;
		case 6: spriteFont.text = "+30"; break;
		case 7: spriteFont.text = "Combo x2"; break;
		case 8: spriteFont.text = "Game Over"; break;

		case 10: spriteFont.text = "Time Bonus"; break;
		case 11: spriteFont.text = "+100"; break;
		case 12: spriteFont.text = "+200"; break;
		case 13: spriteFont.text = "+300"; break;
		case 15: spriteFont.text = "Next Level"; break;

		default: spriteFont.text = "no se "+frame; break;
		}
		
		spriteFont.enabled = true;
		
		float _lerp = 0;
		
		Color _color = spriteFont.topColor; _color.a = 1; spriteFont.topColor = _color;
		_color = spriteFont.botColor; _color.a = 1; spriteFont.botColor = _color;
		_color = spriteFont.outlineColor; _color.a = 1; spriteFont.outlineColor = _color;
		
		damp *= 0.7f;
		scale *= 0.4f;
		
		do {
			
			// Lerp from the current scale with a rising t eases quickly toward the target.
			_trans.localScale = Vector3.Lerp(_trans.localScale, scale, _lerp);
			
			_lerp += 0.5f * damp * Time.smoothDeltaTime;
			
			yield return false;
		} while (_lerp < 0.1f);
		
		float _lerp2 = 0;
		do {
			_trans.localScale = Vector3.Lerp(_trans.localScale, scale, _lerp);
			
			_color = spriteFont.topColor;
			_color.a = Mathf.Lerp(_color.a , 0, _lerp2);
			spriteFont.topColor = _color;
			
			_color = spriteFont.botColor;
			_color.a = Mathf.Lerp(_color.a , 0, _lerp2);
			spriteFont.botColor = _color;
			
			_color = spriteFont.outlineColor;
			_color.a = Mathf.Lerp(_color.a , 0, _lerp2);
			spriteFont.outlineColor = _color;
			
			_lerp += 0.5f * damp * Time.smoothDeltaTime;
			_lerp2 += 0.5f * damp * Time.smoothDeltaTime;
			yield return false;
		} while (_lerp2 < 0.1f);
		
		spriteFont.enabled = false;
	}
	
	void CheckNewStoneInMatch(MatchStones[] matrix, int pos1, int pos2, int pos3)
	{
		// Records one run of three in the per-cell group table. If all three cells already have a
		// group the run is known and nothing changes; otherwise the group of the first cell that
		// has one is reused, so a run crossing an earlier one extends it into an L or T group. The
		// cells are queued for breaking through PushStone, and another scan is requested.
		if (matrix[pos1] != null && matrix[pos2] != null && matrix[pos3] != null)
		{
			return;
		}
		
		MatchStones _auxMatch;
		if (matrix[pos1] != null)
		{
			_auxMatch = matrix[pos1];
		}
		else if (matrix[pos2] != null)
		{
			_auxMatch = matrix[pos2];
		}
		else if (matrix[pos3] != null)
		{
			_auxMatch = matrix[pos3];
		}
		else
		{
			_auxMatch = new MatchStones();
		}
		
		_auxMatch.AddNewStone(pos1, stoneMatrix[pos1].trans.localPosition);
		_auxMatch.AddNewStone(pos2, stoneMatrix[pos2].trans.localPosition);
		_auxMatch.AddNewStone(pos3, stoneMatrix[pos3].trans.localPosition);
		matrix[pos1] = _auxMatch;
		matrix[pos2] = _auxMatch;
		matrix[pos3] = _auxMatch;
		PushStone(pos1);
		PushStone(pos2);
		PushStone(pos3);
		
		matrixRescan = true;

		// When the run holds the cell the player's swap matched on, that group is remembered as
		// the user's so it is not counted as a combo.
		if (userMatchPos != -1)
		{
			if (userMatchPos == pos1 || userMatchPos == pos2  || userMatchPos == pos3)
			{
				userMatchPos = -1;
				userMatch = _auxMatch;
			}
		}
	}

	private IEnumerator ShowPoints (exSpriteFont spriteFont)
	{
		
		// Raises a label 10 units and fades it. The first phase runs until _lerp reaches 0.05,
		// about 0.5 s at 0.1 per second, and the fade phase until 0.5; its alpha factor _lerp2
		// grows 2 per second, so the label is clear about half a second in while the rise
		// continues.
		Transform _trans = spriteFont.transform;
		Vector3 _endPos = _trans.localPosition + new Vector3(0,10,0);
		float _lerp = 0;
		
		Color _color = spriteFont.topColor; _color.a = 1; spriteFont.topColor = _color;
		_color = spriteFont.botColor; _color.a = 1; spriteFont.botColor = _color;
		_color = spriteFont.outlineColor; _color.a = 1; spriteFont.outlineColor = _color;
		spriteFont.enabled = true;

		do {
			_trans.localPosition = Vector3.Lerp(_trans.localPosition, _endPos, _lerp);
			
			yield return false;
			
			_lerp += 0.1f * Time.smoothDeltaTime;
		} while (_lerp < 0.05f);
		
		float _lerp2 = 0;
		do {
			_trans.localPosition = Vector3.Lerp(_trans.localPosition, _endPos, _lerp);
			
			_color = spriteFont.topColor;
			_color.a = Mathf.Lerp(_color.a , 0, _lerp2);
			spriteFont.topColor = _color;
			
			_color = spriteFont.botColor;
			_color.a = Mathf.Lerp(_color.a , 0, _lerp2);
			spriteFont.botColor = _color;
			
			_color = spriteFont.outlineColor;
			_color.a = Mathf.Lerp(_color.a , 0, _lerp2);
			spriteFont.outlineColor = _color;
			
			yield return false;
			
			_lerp += 0.1f * Time.smoothDeltaTime;
			_lerp2 += 2 * Time.smoothDeltaTime;
		} while (_lerp < 0.5f);
		
		spriteFont.enabled = false;
	}

	private void SwapStones(int stone1, int stone2)
	{
		// Only the array entries change; the on-screen move happens when the caller sets
		// updatePosition and Update slides each stone to its new cell.
		Stone _temps = stoneMatrix[stone1];
		stoneMatrix[stone1] = stoneMatrix[stone2];
		stoneMatrix[stone2] = _temps;
	}
	
	/// <summary>
	/// Top of the freeStones stack, -1 when empty.
	/// </summary>
	int freeStonesPos = -1;

	private void PushStone(int pos)
	{
		// Skips empty cells and stones past state 2, so a stone in two runs is pooled and broken
		// only once. State 4 starts its break, and the stone stays in stoneMatrix until the fall
		// step replaces it.
		if (!stoneMatrixEnabled[pos] || stoneMatrix[pos].scaleUp > 2)
			return;

		freeStonesPos ++;
		freeStones[freeStonesPos] = stoneMatrix[pos];
		freeStones[freeStonesPos].scaleUp = 4;
	}

	private Stone PopStone()
	{
		// Shows the sprite hidden during removal, then hands out the top of the stack.
		freeStones[freeStonesPos].sprite.Show();
		freeStonesPos--;
		return freeStones[freeStonesPos+1];
	}

	bool Validate(int pos, int frame) {
		return stoneMatrix[pos].sprite.frameNumber == frame;
	}

	int CheckMatch(int pos)
	{
		// Returns which run of three the stone at pos completes, in this order: two to the left
		// (1), two to the right (2), two above (3), two below (4), one on each side (5), one above
		// and one below (6), or 0. Bounds come from column and row: pos 10 is x 2, y 1, so code 1
		// tests cells 9 and 8, while code 3 needs y above 1 and is skipped.
		int _frame = stoneMatrix[pos].sprite.frameNumber;
		int _px = pos % 8;
		int _py = pos / 8;

		if (_px > 1 && Validate(pos-1, _frame) && Validate(pos-2, _frame)) {
			return 1;
		}
		
		if (_px < 6 && Validate(pos+1, _frame) && Validate(pos+2, _frame)) {
			return 2;
		}

		if (_py > 1 && Validate(pos-8, _frame) && Validate(pos-16, _frame)) {
			return 3;
		}
		
		if (_py < 6 && Validate(pos+8, _frame) && Validate(pos+16, _frame)) {
			return 4;
		}
		
		if (_px > 0 && _px < 7 && Validate(pos-1, _frame) && Validate(pos+1, _frame)) {
			return 5;
		}
		
		if (_py > 0 && _py < 7 && Validate(pos-8, _frame) && Validate(pos+8, _frame)) {
			return 6;
		}
		
		return 0;
	}
}
