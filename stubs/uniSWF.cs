// Stand-in for uniSWF (the pumpkin.* namespaces): movie clips that keep their frame label or
// frame, whether they play, their alpha and their named child clips (blank art, made when first
// asked for). Nothing is drawn and no swf file is loaded.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.display
{
	public class MovieClip
	{
		readonly Dictionary<string, MovieClip> children = new Dictionary<string, MovieClip>();

		// A property, so that HOTween can tween it by the name "alpha".
		public float alpha { get; set; } = 1f;
		public string currentLabel { get; private set; }
		public int currentFrame { get; private set; }
		public bool isPlaying { get; private set; }

		public void gotoAndStop(string label) { currentLabel = label; isPlaying = false; }
		public void gotoAndPlay(string label) { currentLabel = label; isPlaying = true; }
		public void gotoAndPlay(int frame) { currentFrame = frame; isPlaying = true; }

		public T getChildByName<T>(string name) where T : MovieClip
		{
			MovieClip child;
			if (!children.TryGetValue(name, out child)) children[name] = child = new MovieClip();
			return (T)child;
		}
	}

	public class MovieClipBehaviour : MonoBehaviour
	{
		public MovieClip movieClip;

		void Awake() { movieClip = new MovieClip(); }
	}
}

namespace pumpkin.swf
{
	// Nothing is loaded or cached here, so there is nothing to unload or clear.
	public static class MovieClipPlayer
	{
		public static void unloadSwf(string path) { }
		public static void clearContextCache() { }
	}
}
