/*
 * Steps the game loop with GameRun to check three behaviours: two messages stacking and then
 * removing themselves, the low-connection warning and request retry while the test server is down,
 * and the ambient sound manager's play, volume and stop calls as SoundManager logs them.
 */
using UnityEngine;
using Xunit;
using static SceneKit;
using static UiKit;

/// <summary>Messages, connection and sound.</summary>
public class ConnectionTests
{
	[Fact]
	public void MessagesStackAndHideThemselves()
	{
		GameRun.Start();
		// The host's shared scene holds the message list.
		MessageManager messages = Singleton.GuiManager.Messages;
		// Messages left from earlier steps are waited out first, within 300 frames, so the list
		// holds only the two added here, oldest first.
		Assert.True(GameRun.RunUntil(() => messages.allMessages.Count == 0, 300));

		MessageTextControl first = Usefull.ShortCalls.ShowSimpleMessageText("first", Color.white);
		MessageTextControl second = Usefull.ShortCalls.ShowSimpleMessageText("second", Color.red);
		Assert.Equal(new[] { first, second }, messages.allMessages);
		Assert.Equal("second", second.TextLabel[0].GetValidText());
		// After 30 frames the older message sits one unit above the newer one, which is at 0.
		GameRun.Frames(30);
		Assert.Equal(1f, first.transform.localPosition.y, 3);
		Assert.Equal(0f, second.transform.localPosition.y, 3);

		// Each hides itself after 3 s and leaves the list.
		Assert.True(GameRun.RunUntil(() => messages.allMessages.Count == 0, 300));
		// One more frame, so the hidden messages' objects are destroyed before they are compared
		// with null.
		GameRun.Frames(1);
		Assert.True(first == null && second == null);
	}

	[Fact]
	public void LostServerRaisesLowConnectionAndTheRequestIsRetried()
	{
		GameRun.Start();
		LowConnectionControl control = Go(null, "LowConnection", typeof(LowConnectionControl)).GetComponent<LowConnectionControl>();
		int raised = 0;
		ServerManager.LowConnectionChange onLow = () => raised++;
		Singleton.ServerManager.OnLowConnectionChange += onLow;
		GameRun.Frames(1);
		Assert.True(control.IsHided());

		bool done = false;
		int mark = GameRun.Mark();
		// The finally brings the server back even when an assertion fails, so later tests never
		// start with it down.
		try
		{
			GameRun.Server.Down = true;
			Usefull.Request.GetFightHistory(request => done = true);
			Assert.True(GameRun.RunUntil(() => raised > 0, 600), "no low-connection signal");
			Assert.True(control.IsShowOrShowInProgress());
			Assert.False(GameRun.Reached(mark, "getFightHistory"));
		}
		finally
		{
			GameRun.Server.Down = false;
		}
		// done is set only by the request's callback, so it turns true only once the call is sent
		// again and answered after the server returns.
		Assert.True(GameRun.RunUntil(() => done, 600), "the request was not retried");
		Assert.True(GameRun.Reached(mark, "getFightHistory"));

		// With no more signals the warning hides after 5 s.
		Assert.True(GameRun.RunUntil(control.IsHided, 600));
		Singleton.ServerManager.OnLowConnectionChange -= onLow;
		Object.Destroy(control.gameObject);
	}

	[Fact]
	public void AmbientSoundIsPlayedItsVolumeChangedAndStopped()
	{
		GameRun.Start();
		// Activation comes last, after the clip, active flag and volume range are set; the call
		// count taken just before makes Calls[calls] the first call it causes.
		AmbientSoundManager ambient = Asleep("Ambient", typeof(AmbientSoundManager)).GetComponent<AmbientSoundManager>();
		ambient.ambientClip = SoundManager.Load("ambientWind");
		ambient.IsActive = true;
		// With minimum and maximum equal, any picked volume is exactly 0.3, so an exact float
		// match can be awaited.
		ambient.minClipVolume = ambient.maxClipVolume = 0.3f;
		int calls = SoundManager.Calls.Count;
		ambient.gameObject.SetActive(true);

		Assert.Equal("PlaySFX", SoundManager.Calls[calls].method);
		Assert.Equal("ambientWind", SoundManager.Calls[calls].clip);
		AudioSource source = System.Array.Find(GameObject.Find("SoundManager").GetComponents<AudioSource>(), s => s.clip == ambient.ambientClip);
		// A new volume is picked 5 to 15 s of game time later.
		Assert.True(GameRun.RunUntil(() => source.volume == 0.3f, 15 * 60 + 5));

		Object.Destroy(ambient.gameObject);
		GameRun.Frames(1);
		SoundManager.Call last = SoundManager.Calls[SoundManager.Calls.Count - 1];
		Assert.Equal("StopSFXObject(ambientWind)", last.ToString());
	}
}
