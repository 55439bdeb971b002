/*
 * Menu toggle that fades with the NumberManager tagged GameController and, when touched, flips
 * that controller's shared menuOpen flag.
 */
using UnityEngine;
using UnityEngine.UI;


public class MenuButton : MonoBehaviour {

	public float fadeScale = 0.3f;
	public float menuOpacity = 0.5f;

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
	}

	public void Touched()
	{
		controller.menuOpen = !controller.menuOpen;
		// Every other child of the parent follows menuOpen, while this button stays active so it
		// can reopen the menu.
		foreach (Transform child in transform.parent)
		{
			if (child.gameObject != gameObject)
			{
				child.gameObject.SetActive(controller.menuOpen);
			}
		}
	}
}
