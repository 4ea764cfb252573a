/*
 * Checks three helpers on their own: Tools.Mod's wrapping, VOManager's lookup of voice clips, and
 * TouchGesture's sorting of touches into swipes, taps and long taps. Each test starts its own
 * scene without a listener.
 */
using UnityEngine;
using Xunit;

public class SharedTests
{
    [Fact]
    public void ModStepsFromTheFirstToTheLast()
    {
        // -1 wraps to 3, the last index of four, where C#'s % would give -1; 4 wraps to 0.
        Assert.Equal(3, Tools.Mod(-1, 4));
        Assert.Equal(0, Tools.Mod(4, 4));
    }

    [Fact]
    public void VOManagerFindsAClipByItsTextsHash()
    {
        VOManager vo = null;
        Simulation.StartScene(() => vo = new GameObject("VO").AddComponent<VOManager>());
        vo.LoadClips();

        // A clip's name is the decimal string of its text's hash, so the lookup goes text, hash,
        // name; unknown and empty texts give null.
        Assert.Equal(vo.GetHash("Your pack.").ToString(), vo.GetClip("Your pack.").name);
        Assert.Null(vo.GetClip("A text that nobody voiced."));
        Assert.Null(vo.GetClip(""));
    }

    [Fact]
    public void TouchGestureTellsSwipesTapsAndLongTapsApart()
    {
        TouchGesture gesture = null;
        Simulation.StartScene(() => gesture = new GameObject("Player").AddComponent<TouchGesture>());
        var center = new Vector2(500, 500);

        // A drag of 300 left and 20 down is only a left swipe; in each case here the longer axis
        // decides.
        Play.Touch(center, new Vector2(200, 520), 0.1f);
        Assert.True(gesture.SwipeLeft());
        Assert.False(gesture.SwipeRight() || gesture.SwipeUp() || gesture.SwipeDown() || gesture.Tap());
        Play.Touch(center, new Vector2(800, 480), 0.1f);
        Assert.True(gesture.SwipeRight());
        Play.Touch(center, new Vector2(520, 800), 0.1f);
        Assert.True(gesture.SwipeUp());
        Play.Touch(center, new Vector2(480, 200), 0.1f);
        Assert.True(gesture.SwipeDown(true));
        // The second call returns false, so passing true uses up the swipe.
        Assert.False(gesture.SwipeDown(true));

        Play.Touch(center, center, 0.1f);
        Assert.True(gesture.Tap());
        Assert.False(gesture.SwipeDown() || gesture.LongTap());
        // The tap is reported in the frame after release, and one more step clears it.
        Simulation.Step();
        Assert.False(gesture.Tap());

        // Held still for 0.6 s, the touch is a long tap while still down, and its release then
        // yields neither a tap nor a long tap.
        int finger = Simulation.TouchDown(center);
        Simulation.Run(0.6f);
        Assert.True(gesture.LongTap());
        Simulation.TouchUp(finger);
        Simulation.Step();
        Assert.False(gesture.Tap() || gesture.LongTap());
    }
}
