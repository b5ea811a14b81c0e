/*
 * Checks that TrialVersion moves its Text child according to the loaded scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public class WatermarkTests
{
	[Fact]
	public void TrialWatermarkMovesByBuildIndex()
	{
		World.Fresh();
		GameObject text = null;
		Engine.Setup(() => {
			GameObject mark = new GameObject("TrialVersion");
			text = new GameObject("Text");
			text.transform.SetParent(mark.transform, false);
			mark.AddComponent<TrialVersion>().Text = text;
		});
		// Setup builds the mark before any frame, so the next frame gives the first scene's
		// placement; build index 1 and Start each move it elsewhere.
		Engine.RunFrames(1);
		Assert.Equal(new Vector3(723, -523, -9), text.transform.position);

		SceneManager.LoadScene(1);
		Engine.RunFrames(1);
		Assert.Equal(new Vector3(680, -502, 0), text.transform.position);

		SceneManager.LoadScene("Start");
		Engine.RunFrames(1);
		Assert.Equal(Vector3.zero, text.transform.position);
	}
}
