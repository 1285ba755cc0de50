using System;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host: loads the start scene and runs frames, as the engine's player would, for the number of
/// seconds given as the argument, else until the game quits.
/// </summary>
class Program
{
	const float FrameTime = 1 / 30f;

	static void Main (string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse (args [0], CultureInfo.InvariantCulture) : float.PositiveInfinity;
		GameScene.Load ();
		for (float t = 0; t < seconds && !Host.QuitRequested; t += FrameTime) {
			Host.RunFrame (FrameTime);
			Thread.Sleep (TimeSpan.FromSeconds (FrameTime));
		}
		if (!Host.QuitRequested)
			Host.Quit ();
	}
}
