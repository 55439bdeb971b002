/*
 * Keeps a set of counters, one of them active, and edits the active one by cranking around a
 * pivot, quick swipes, taps and shake-started dice rolls. Each frame Update advances the dice and
 * timers, follows the press, turns accumulated crank angle into a pending delta, commits it on
 * release and redraws the number and delta text. Values, the active index and settings persist in
 * PlayerPrefs, with a separate Saved snapshot written by saveNumbers and restored by
 * loadSavedNumbers. Other UI scripts read zeroFade, menuOpen and trackedNumbers.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// One counter slot; its value persists under Number and Saved keys by index, and its color tints
/// the main number when the slot is active.
/// </summary>
[Serializable]
public class SavedNumber
{
	public int value;
	public Color color;
}

public class NumberManager : MonoBehaviour {

	public int delta = 0;
	public int points = 40, segments = 10;
	public float minHandleLength;
	public float theta, oldTheta;
	/// <summary>
	/// Signed crank rotation in degrees since cranking began, with counterclockwise positive.
	/// </summary>
	float accumAngle = 0;
	public float menuOpacity = 0.5f;
	public float fadeScale = 0.3f;
	Color pulseColor = Color.black;
	public float pulseLength = 1.0f;

	public Vector3 downPosition;
	public bool startedCranking;
	public bool touching = false;
	public Text numberText;
	public Text deltaText;
	int oldDelta = 0;
	float pulseTimer;
	public AudioClip bip, up, down;
	public int activeNumber;
	/// <summary>
	/// Every slot must be non-null, because the loops and Update read value without checks.
	/// </summary>
	public SavedNumber[] trackedNumbers = new SavedNumber[12];
	/// <summary>
	/// Idle visibility that falls from 1 to 0 at zeroFadeSpeed per second; touches reset it, and
	/// other UI fades with it.
	/// </summary>
	public float zeroFade = 1.0f;
	public float zeroFadeSpeed = 1.0f;
	public float deltaFade;
	public float deltaFadeSpeed = 0.2f;
	public int lastDelta;
	public float doubleTapCountdown;
	public float doubleTapWindow = 0.3f;
	public float loadDoubleTapCountdown;
	public bool muted = false;
	public Image muteIcon, awakeIcon;
	public Sprite unmutedTex, mutedTex, awakeTex, sleepTex;
	public float shakeThreshold = 2.0f;
	public float diceDuration = 1.75f;
	float diceTimer;
	float diceTickTimer;
	public float diceTickRate = 0.001f;
	public int diceResult;
	public bool menuOpen = false;
	public GameObject helpText;
	public GameObject upgradeText;

	public Texture2D freeIcon;
	public Texture2D proIcon;

	public bool keepAwake;

	public GameObject handleCenter, handleCounterweight;

	public bool centerMode = true;

	/// <summary>
	/// True from the press until the first crank step; only then can a release count as a swipe.
	/// </summary>
	bool swipeOk;
	float downStarted;
	bool freeVersion;
	/// <summary>
	/// Set when a tap follows a fully faded delta, which then reappears in parentheses.
	/// </summary>
	bool remind;

	public void toggleMute()
	{
		muted = !muted;
		if (muted)
		{
			PlayerPrefs.SetInt("Muted", 1);
		}
		else
		{
			PlayerPrefs.SetInt("Muted", 0);
		}
		GetComponent<AudioSource>().mute = muted;
		if (muted)
		{
			muteIcon.sprite = mutedTex;
		}
		else
		{
			muteIcon.sprite = unmutedTex;
		}
	}

	public void toggleKeepAwake()
	{
		keepAwake = !keepAwake;
		if (keepAwake)
		{
			PlayerPrefs.SetInt("KeepAwake", 1);
			awakeIcon.sprite = awakeTex;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		else
		{
			PlayerPrefs.SetInt("KeepAwake", 0);
			awakeIcon.sprite = sleepTex;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	/// <summary>
	/// A second tap within doubleTapWindow loads the snapshot; a first tap only arms the window.
	/// </summary>
	public void tapSaveLoadButton()
	{
		zeroFade = 1;
		if (loadDoubleTapCountdown > 0)
		{
			loadSavedNumbers();
			Debug.Log("doubletapped saveLoadButton");
		}
		else
		{
			loadDoubleTapCountdown = doubleTapWindow;
		}
	}

	public void saveNumbers()
	{
		for (int i = 0 ; i < trackedNumbers.Length; i++)
		{
			PlayerPrefs.SetInt("Saved"+i, trackedNumbers[i].value);
		}
		Debug.Log("saved numbers");
		GetComponent<AudioSource>().PlayOneShot(up, 0.5f);

		pulseTimer = pulseLength;
		pulseColor = new Color(0.8f,1,0.9f);
	}

	/// <summary>
	/// Also rewrites the Number keys so the restored values survive a restart, then reapplies the
	/// active slot to reload points.
	/// </summary>
	public void loadSavedNumbers()
	{
		for (int i = 0 ; i < trackedNumbers.Length; i++)
		{
			trackedNumbers[i].value = PlayerPrefs.GetInt("Saved"+i);
			PlayerPrefs.SetInt("Number"+i, trackedNumbers[i].value);
		}
		setActive(activeNumber);

		pulseTimer = pulseLength;
		pulseColor = new Color(1,0.8f,0.9f);
	}

	/// <summary>
	/// Tapping another slot selects it; tapping the active slot twice within doubleTapWindow clears
	/// it.
	/// </summary>
	public void tap(int which)
	{
		zeroFade = 1;
		if (activeNumber == which)
		{
			if (doubleTapCountdown > 0)
			{
				clearCurrentNumber();
			}
			else
			{
				doubleTapCountdown = doubleTapWindow;
			}
		}
		else
		{
			setActive(which);
		}
	}

	public void setActive(int which)
	{
		// The free version allows only slot 0: any other index shows the upgrade text and recurses
		// with 0.
		if (which != 0 && freeVersion)
		{
			upgradeText.SetActive(true);
			setActive(0);
			return;
		}

		diceTimer = 0;
		diceResult = -1;
		PlayerPrefs.SetInt("dice", diceResult);
		activeNumber = which;
		PlayerPrefs.SetInt("Active", which);
		pulseTimer = pulseLength;
		numberText.color = trackedNumbers[which].color;
		pulseColor = Color.Lerp(numberText.color, Color.black, 0.5f);
		points = trackedNumbers[activeNumber].value;
		GetComponent<AudioSource>().PlayOneShot(up, 0.5f);
		lastDelta = 0;
	}

	public void clearCurrentNumber()
	{
		// The delta text then shows what was removed, so clearing 42 displays -42.
		lastDelta = -points;
		points = 0;
		trackedNumbers[activeNumber].value = 0;
		PlayerPrefs.SetInt("Number"+activeNumber, points);
		GetComponent<AudioSource>().PlayOneShot(down, 0.5f);
		pulseTimer = pulseLength;
		pulseColor = Color.Lerp(numberText.color, Color.black, 0.5f);
		deltaFade = 1;
		diceResult = -1;
		diceTimer = 0;
		remind = false;
	}

	// Use this for initialization
	void Start () {
		// Integer division gives a tenth of the screen width, so 1080 pixels yields 108, the drag
		// distance needed to start cranking.
		minHandleLength = Screen.width/10;

		activeNumber = PlayerPrefs.GetInt("Active");

		muted = PlayerPrefs.GetInt("Muted") == 1;
		keepAwake = PlayerPrefs.GetInt("KeepAwake") == 1;
		GetComponent<AudioSource>().mute = muted;
		if (muted)
		{
			muteIcon.sprite = mutedTex;
		}
		else
		{
			muteIcon.sprite = unmutedTex;
		}
		if (keepAwake)
		{
			awakeIcon.sprite = awakeTex;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		else
		{
			awakeIcon.sprite = sleepTex;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		// If every slot is zero the help text is shown; the first crank step hides it.
		bool allZero = true;
		for (int i = 0 ; i < trackedNumbers.Length; i++)
		{
			trackedNumbers[i].value = PlayerPrefs.GetInt("Number"+i);
			if (trackedNumbers[i].value != 0)
			{
				allZero = false;
			}
		}
		if (allZero)
		{
			helpText.SetActive(true);
		}
		setActive(activeNumber);
		// Reads the pro flag from a Dummy on this object; later setActive calls check the
		// resulting freeVersion.
		freeVersion = !GetComponent<Dummy>().pro;
	}

	// Update is called once per frame
	void Update () {

		// A shake past shakeThreshold, or R, starts or extends a roll, but only when not pressing
		// and the active value exceeds 1.
		if (Input.acceleration.magnitude > shakeThreshold || Input.GetKeyDown(KeyCode.R))
		{
			if (!touching && trackedNumbers[activeNumber].value > 1)
			{
				if (diceTimer <= 0)
				{
					diceResult = (int)(UnityEngine.Random.value * trackedNumbers[activeNumber].value);
				}
				// Retriggering keeps the current result and restarts the timer, up to 20% longer
				// than diceDuration.
				diceTimer = diceDuration * (1 + UnityEngine.Random.value * 0.2f);
				diceTickTimer = diceTickRate;
			}
		}

		if (diceTimer > 0)
		{
			diceTimer -= Time.deltaTime;
			// Ticks scale by the fraction of time left, so results change quickly at first and
			// then slow down.
			diceTickTimer -= Time.deltaTime * (diceTimer/diceDuration);
			if (diceTickTimer <= 0)
			{
				diceTickTimer += diceTickRate;
				// Each tick steps forward by at least 1 and wraps, so with value 6 the result
				// stays within 0 to 5 after the modulo.
				diceResult += (int)(UnityEngine.Random.value * (trackedNumbers[activeNumber].value-2) + 1);
				diceResult %= trackedNumbers[activeNumber].value;
				GetComponent<AudioSource>().PlayOneShot(bip, 0.2f);
			}
			if (diceTimer <= 0)
			{
				deltaFade = 1;
				GetComponent<AudioSource>().PlayOneShot(up, 0.3f);
			}
		}

		doubleTapCountdown -= Time.deltaTime;
		loadDoubleTapCountdown -= Time.deltaTime;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}

		pulseTimer -= Time.deltaTime;
		if (menuOpen)
		{
			zeroFade = 1;
		}
		else
		{
			zeroFade = Mathf.Clamp01(zeroFade - Time.deltaTime * zeroFadeSpeed);
		}
		deltaFade = Mathf.Clamp01(deltaFade - Time.deltaTime * deltaFadeSpeed);
		Camera.main.backgroundColor = Color.Lerp(Color.black,pulseColor,Mathf.Clamp01(pulseTimer/pulseLength));

		// Mouse button 0 stands for the press; the pivot is the press point, or the screen center
		// in centerMode.
		if (Input.GetMouseButton(0))
		{
			if (!touching)
			{
				touching = true;
				downPosition = Input.mousePosition;
				if (centerMode)
				{
					downPosition = new Vector3(Screen.width/2,Screen.height/2,0);
				}
				swipeOk = true;
				downStarted = Time.time;
			}
		}
		if (!Input.GetMouseButton(0))
		{
			if (touching)
			{
				// A press that never became a crank is a tap: it wakes faded UI and sets remind if
				// the delta had fully faded.
				if (!startedCranking)
				{
					zeroFade = 1;
					if (deltaFade <= 0)
					{
						remind = true;
					}
				}
				touching = false;
				if (startedCranking)
				{
					float swipeThreshold = 0.72f;
					// A crank with no net step can still be a swipe if released within 0.75 s of
					// the press and no step ever registered; direction is measured from the pivot.
					if (delta == 0)
					{
						pulseColor = Color.black;
						if (swipeOk && Time.time - downStarted < 0.75f)
						{
							Vector3 swipeVector = Input.mousePosition - downPosition;
							swipeVector.Normalize();
							if (Vector3.Dot(swipeVector, Vector3.up) > swipeThreshold)
							{
								delta = 1;
							}
							if (Vector3.Dot(swipeVector, Vector3.down) > swipeThreshold)
							{
								delta = -1;
							}
							// Right divides by ten and left multiplies by ten, so 57 gives a delta
							// of -52 or 513; left is refused once the magnitude reaches 99999999.
							if (Vector3.Dot(swipeVector, Vector3.right) > swipeThreshold)
							{
								delta = points/10 - points;
							}
							if (Mathf.Abs(points) < 99999999 && Vector3.Dot(swipeVector, Vector3.left) > swipeThreshold)
							{
								delta = points*10 - points;
							}
						}
					}
					if (delta > 0)
					{
						pulseColor = new Color(0,0.15f,0);
						GetComponent<AudioSource>().PlayOneShot(up, 0.5f);
					}
					if (delta < 0)
					{
						pulseColor = new Color(0.15f,0,0);
						GetComponent<AudioSource>().PlayOneShot(down, 0.5f);
					}
					pulseTimer = pulseLength;
					lastDelta = delta;
					deltaFade = 1;
				}
				// Taps also reach this commit with delta 0, so only the stored value is rewritten.
				points += delta;
				trackedNumbers[activeNumber].value = points;
				PlayerPrefs.SetInt("Number"+activeNumber, points);
				delta = 0;
				oldDelta = 0;
				startedCranking = false;
				accumAngle = 0;
			}
		}
		if (touching)
		{
			Vector3 mouseOffset = Input.mousePosition-downPosition;
			if (!startedCranking && mouseOffset.magnitude > minHandleLength)
			{
				startedCranking = true;
				theta = Mathf.Atan2(mouseOffset.y, mouseOffset.x)*180/Mathf.PI;
				oldTheta = theta;
				remind = false;
			}
			if (startedCranking)
			{
				if (diceResult != -1)
				{
					diceResult = -1;
				}
				diceTimer = 0;

				theta = Mathf.Atan2(mouseOffset.y, mouseOffset.x)*180/Mathf.PI;
				float delta_theta = theta-oldTheta;

				// Wraps the change into [-180, 180) so crossing the Atan2 seam is not counted as a
				// full turn.
				if (delta_theta >= 180)
				{
					delta_theta -= 360;
				}
				if (delta_theta < -180)
				{
					delta_theta += 360;
				}
				// With more than one touch, each degree counts ten times over.
				if (Input.touchCount > 1)
				{
					delta_theta *= 10;
				}

				accumAngle += delta_theta;
				float segment_size = 360.0f/segments;
				// Clockwise turning increases the delta: with 36-degree segments, 20 degrees
				// counterclockwise gives -1 and 20 degrees clockwise gives +1, while 18 degrees
				// counterclockwise stays 0.
				delta = -Mathf.CeilToInt((accumAngle-segment_size/2.0f)/segment_size);
				// Each new step clicks, hides the help and upgrade text and rules out a swipe.
				if (delta != oldDelta)
				{
					oldDelta = delta;
					GetComponent<AudioSource>().PlayOneShot(bip, 0.3f);
					helpText.SetActive(false);
					upgradeText.SetActive(false);
					swipeOk = false;
				}
				oldTheta = theta;

				// Outside centerMode the pivot is dragged along so it stays minHandleLength behind
				// the pointer.
				if (mouseOffset.magnitude > minHandleLength && !centerMode)
				{
					mouseOffset = mouseOffset.normalized*minHandleLength;
					downPosition = Input.mousePosition-mouseOffset;
				}
				handleCenter.transform.position = Camera.main.ScreenToWorldPoint(downPosition) + Vector3.forward;
				// The counterweight sits at the pointer mirrored through the pivot.
				handleCounterweight.transform.position = Camera.main.ScreenToWorldPoint(downPosition*2 - Input.mousePosition) + Vector3.forward;
				handleCenter.SetActive(true);
				handleCounterweight.SetActive(true);
			}
		}
		else
		{
			handleCenter.SetActive(false);
			handleCounterweight.SetActive(false);
		}

		// While cranking, the live delta shows at fixed alpha; otherwise the committed delta
		// fades, never dropping below half of zeroFade.
		int displayDelta = delta;
		float tintAlpha = 1;
		float deltaAlpha = 0.5f;
		if (!startedCranking)
		{
			displayDelta = lastDelta;
			tintAlpha = Mathf.Max(deltaFade,zeroFade/2);
			deltaAlpha = deltaFade;
		}

		numberText.text = ""+(points+delta);
		if (displayDelta == 0)
		{
			deltaText.text = "";
		}
		if (displayDelta < 0)
		{
			deltaText.text = ""+displayDelta;
			deltaText.color = new Color(1,deltaAlpha,deltaAlpha,tintAlpha);
		}
		if (displayDelta > 0)
		{
			deltaText.text = "+"+displayDelta;
			deltaText.color = new Color(deltaAlpha,1,deltaAlpha,tintAlpha);
		}
		if (remind && displayDelta != 0)
		{
			deltaText.text = "("+deltaText.text+")";
		}
		// A dice result overrides the delta text: bare while rolling, bracketed once settled, and
		// shown one-based.
		if (diceResult >= 0)
		{
			if (diceTimer <= 0)
			{
				deltaText.text = "["+(diceResult+1)+"]";
			}
			else
			{
				deltaText.text = ""+(diceResult+1);
				tintAlpha = 1;
			}
			deltaText.color = new Color(deltaAlpha,deltaAlpha*0.5f+0.5f,deltaAlpha*0.3f+0.7f,tintAlpha);
		}
	}
}
