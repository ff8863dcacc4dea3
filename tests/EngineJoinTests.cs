using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game's scripts as the engine joins them: TouchInput and SpriteAnimation.
public class EngineJoinTests
{
	public class Recorder : SceneBehaviour
	{
		public List<TouchInput.TouchType> got = new List<TouchInput.TouchType>();
		public override void GameInput(TouchInput.TouchType type, float x, float y) { if (type != TouchInput.TouchType.Press) got.Add(type); }
	}

	[Fact]
	public void TouchInputClassifiesPressAndReleaseForTheNamedBehaviour()
	{
		Player.Reset();
		GameObject go = new GameObject("Scene");
		Recorder recorder = go.AddComponent<Recorder>();
		go.AddComponent<TouchInput>().base_behaviour = "Recorder";
		void Gesture(float x0, float y0, float x1, float y1)
		{
			Input.SetMouse(x0, y0); Input.Press(); Player.Step();
			Input.SetMouse(x1, y1); Input.Release(); Player.Step();
		}
		Gesture(700, 1000, 720, 1030);
		Gesture(300, 1000, 900, 1100);
		Gesture(900, 1000, 300, 900);
		Gesture(700, 600, 650, 1500);
		Gesture(700, 1500, 760, 600);
		Gesture(10, 1000, 600, 1000);
		Input.PressKey("up"); Player.Step();
		Assert.Equal(new[] {
			TouchInput.TouchType.Tap, TouchInput.TouchType.Right, TouchInput.TouchType.Left,
			TouchInput.TouchType.Up, TouchInput.TouchType.Down, TouchInput.TouchType.Up }, recorder.got);
	}

	[Fact]
	public void SpriteAnimationPlaysItsFramesThroughSpriteData()
	{
		Player.Reset();
		SpriteRenderer r = new GameObject("Char").AddComponent<SpriteRenderer>();
		Sprite[] frames = Do.GetSprites("Characters/KO");
		SpriteData.AddTo(r.gameObject, frames);
		SpriteAnimation anim = r.gameObject.AddComponent<SpriteAnimation>();
		anim.SetAnimation(new List<int> { 2, 3, Animation.DO_NOTHING }, 10f, false);
		Assert.Same(frames[2], r.sprite);
		for (int i = 0; i < 3; i++) Player.Step();
		Assert.Same(frames[3], r.sprite);
		for (int i = 0; i < 3; i++) Player.Step();
		Assert.False(r.enabled);
		for (int i = 0; i < 6; i++) Player.Step();
		Assert.Empty(anim.animations);
	}
}
