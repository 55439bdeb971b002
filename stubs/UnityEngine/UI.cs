// Stand-in for the Unity engine's UI (namespace UnityEngine.UI), which is not rebuilt here: only what
// the scripts in src/ use.
namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
		public Color color = new Color(1,1,1);
	}

	public class Image : Component
	{
		public Color color = new Color(1,1,1);
		public Sprite sprite;
	}
}
