using System;
using System.IO;
using System.Text.RegularExpressions;
using Lordadex.Unity;
using UnityEngine;
using Xunit;

// The stand-in's shaders are shared, and one test redirects the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SevenSegmentDriverTests {
	/// <summary>
	/// xUnit builds a new instance for every test, so each test gets its own loop and its own
	/// four-display clock.
	/// </summary>
	private readonly PlayLoop _loop = new PlayLoop();
	private readonly SevenSegmentDriver _clock = Rig.Clock();

	[Fact]
	public void DataShowsRightAlignedWithItsDotAndForcedAlpha() {
		_clock.BackColor = new Color32(1, 2, 3, 0);
		_clock.DigitColor = new Color32(4, 5, 6, 255);
		_loop.Start(_clock);
		_clock.Data = "12.34";
		// Rig.Shown prepends each display in depth-first order, so "dev0" is the rightmost digit.
		Assert.Equal("12.34", Rig.Shown(_clock));
		foreach (Renderer r in _clock.GetComponentsInChildren<Renderer>()) {
			Assert.Equal(255, r.materials[0].color.a);
			Assert.Equal(0, r.materials[1].color.a);
		}
	}

	[Fact]
	public void InputIsShownOnStartOnDisplaysUnderDev() {
		Material[] outside = Rig.Display(_clock.gameObject);
		_clock.Input = "1234";
		_loop.Start(_clock);
		// The display outside any "dev" child comes last, so it is the leftmost one shown.
		Assert.Equal(" 1234", Rig.Shown(_clock));
		// A null shader means the driver never touched this display's dot material.
		Assert.Null(outside[2].shader);
	}

	[Fact]
	public void ReverseStringShowsTheTextReversed() {
		_clock.ReverseString = true;
		_loop.Start(_clock);
		_clock.Data = "123";
		Assert.Equal(" 321", Rig.Shown(_clock));
	}

	[Fact]
	public void AlwaysUpdateRedrawsWhatTheHandlerSets() {
		_clock.AlwaysUpdate = true;
		_clock.UpdateRate = 0.5f;
		_loop.Start(_clock);
		// Set without a handler, this restarts the redraw loop: one loop stays, raising OnUpdate once.
		_clock.Data = "0";
		int calls = 0;
		_clock.OnUpdate += (sender, e) => _clock.Data = (++calls).ToString();
		// Run(0.5) is 50 frames of 0.01 s each.
		_loop.Run(0.5);
		Assert.Equal("   1", Rig.Shown(_clock));
		_loop.Run(0.5);
		Assert.Equal("   2", Rig.Shown(_clock));
	}

	[Fact]
	public void TestModeCountsATenthOfASecondApart() {
		_clock.TestMode = true;
		_loop.Start(_clock);
		// One frame; the counter has not yet advanced.
		_loop.Run(0.01);
		Assert.Equal("0000", Rig.Shown(_clock));
		_loop.Run(0.1);
		Assert.Equal("0001", Rig.Shown(_clock));
		_loop.Run(0.1);
		Assert.Equal("0002", Rig.Shown(_clock));
	}

	[Theory]
	[InlineData("12.34", "1.5", "  1.5")]
	[InlineData("1234.", "12.3", " 12.3")]
	[InlineData("1", "123456", "1234")]
	[InlineData("1", "123.456.7", "123.4")]
	public void ANewTextReplacesTheLastOneClippedToTheDisplays(string before, string after, string shown) {
		// No Run calls follow, so every result here comes from setting Data alone.
		_loop.Start(_clock);
		_clock.Data = before;
		_clock.Data = after;
		Assert.Equal(shown, Rig.Shown(_clock));
	}
}

public class SegmentColonDriverTests {
	private readonly PlayLoop _loop = new PlayLoop();
	private readonly SegmentColonDriver _colon = Rig.Colon();

	private string Dots() {
		Material[] m = _colon.GetComponentsInChildren<Renderer>()[0].materials;
		// Materials 1 and 2 of the colon's only display are the high and low dots.
		return (Rig.Lit(m[1]) ? "hi" : "") + (Rig.Lit(m[2]) ? "lo" : "");
	}

	[Fact]
	public void DotsToggleAtTheFlashRateAndSignalEachCycle() {
		_colon.IsEnabled = true;
		_loop.Start(_colon);
		int cycles = 0;
		_colon.OnUpdate += (sender, e) => cycles++;
		Assert.Equal("", Dots());
		_loop.Run(0.5);
		Assert.Equal(("hilo", 1), (Dots(), cycles));
		_loop.Run(0.5);
		Assert.Equal(("", 2), (Dots(), cycles));
	}

	[Theory]
	[InlineData(true, false, 2, "lo")]
	[InlineData(false, true, 2, "")]
	[InlineData(true, true, -1, "hilo")]
	public void DisabledDotsStayDarkAndANegativeRateHolds(bool enabled, bool hiDot, float rate, string lit) {
		_colon.IsEnabled = enabled;
		_colon.HiDot = hiDot;
		_colon.FlashRate = rate;
		_loop.Start(_colon);
		// 150 frames, so each rate above has had time to toggle more than once.
		_loop.Run(1.5);
		Assert.Equal(lit, Dots());
	}

	[Fact]
	public void TestModeHoldsTheDotsAndLogsOnceASecond() {
		_colon.IsEnabled = true;
		_colon.TestMode = true;
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try {
			_loop.Start(_colon);
			_loop.Run(2.0);
		} finally {
			// Restoring in finally keeps later tests printing to the real console even if the run
			// throws.
			Console.SetOut(console);
		}
		Assert.Equal("hilo", Dots());
		Assert.Equal(3, Regex.Matches(log.ToString(), "Test Colon Driver Response Activity").Count);
	}
}
