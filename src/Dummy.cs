/*
 * Inspector-set names, identifiers and icons plus a pro flag, which NumberManager reads to lift
 * free-version limits.
 */
using UnityEngine;

public class Dummy : MonoBehaviour {
	public string FreeName = "Smooth Numerals Free";
	public string ProName = "Smooth Numerals Pro";
	public string FreeID = "com.examplemaker.SmoothNumerals";
	public string ProID = "com.examplemaker.SmoothNumeralsPro";
	public bool pro;
	public Texture2D freeIcon;
	public Texture2D proIcon;
}
