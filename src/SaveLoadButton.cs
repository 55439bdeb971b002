/*
 * Fades like the menu button and saves the controller's snapshot once a press started by Hold
 * lasts saveHoldTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;


public class SaveLoadButton : MonoBehaviour {

	public float fadeScale = 0.3f;
	public float saveHoldTime = 1.5f;
	public float holdTimer;
	public bool holding;

	NumberManager controller;
	Image myImage;

	// Use this for initialization
	void Start () {
		controller = GameObject.FindGameObjectWithTag("GameController").GetComponent<NumberManager>();
		myImage = GetComponent<Image>();
	}
	
	// Update is called once per frame
	void Update () {
		if (controller.menuOpen)
		{
			myImage.color = new Color(1,1,1,controller.menuOpacity);
		}
		else
		{
			myImage.color = new Color(1,1,1,fadeScale * controller.zeroFade);
		}

		if (holding)
		{
			holdTimer += Time.deltaTime;
			if (holdTimer >= saveHoldTime)
			{
				controller.saveNumbers();
				// Clearing holding makes the save fire only once per press, and the timer resets
				// on the next frame.
				holding = false;
			}
			// While held, the controller's faded UI stays fully visible.
			controller.zeroFade = 1;
		}
		else
		{
			holdTimer = 0;
		}
	}


	public void Hold()
	{
		holding = true;
	}

	public void CancelHold()
	{
		holding = false;
	}


}
