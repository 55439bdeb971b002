/*
 * Shows one slot's value in its color, fading with zeroFade when the slot is active or zero, and
 * forwards clicks as taps.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmartMiniNumber : MonoBehaviour {

	int index;
	public NumberManager manager;
	Text myText;

	// Use this for initialization
	void Start () {
		// Sibling order picks the trackedNumbers slot.
		index = transform.GetSiblingIndex();
		myText = GetComponent<Text>();
	}

	// Update is called once per frame
	void Update () {
		int value = manager.trackedNumbers[index].value;
		myText.text = ""+value;
		Color textColor = manager.trackedNumbers[index].color;
		if (manager.activeNumber == index || value == 0)
		{
			textColor.a = manager.zeroFade;
		}
		myText.color = textColor;
	}

	public void Clicked()
	{
		// Fully faded labels ignore clicks.
		if (myText.color.a > 0)
		{
			manager.tap(index);
		}
	}

}
