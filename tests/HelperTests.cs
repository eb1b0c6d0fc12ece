/*
 * Tests for standalone helper components: the event bus, a timed hider, a swipe panel and a
 * ragdoll scaler. Each test builds its object in a freshly loaded Menu scene with time scale 1.
 */
using UnityEngine;
using UnityEngine.UI;
using Levels;
using Xunit;

public class HelperTests
{
    public HelperTests()
    {
        Time.timeScale = 1;
        Scenes.Register(null);
        EngineLoop.LoadScene("Menu");
    }

    [Fact]
    public void EventBusAddsTriggersAndRemovesListeners()
    {
        // After the first trigger both counters are 1. After A is removed only B rises, to 2. The
        // NO_MONEY trigger reaches neither listener, so the expected pair is (1, 2).
        int a = 0, b = 0;
        void A() => a++;
        void B() => b++;
        EventManager.AddEventListener(EventNames.BUY, A);
        EventManager.AddEventListener(EventNames.BUY, B);
        EventManager.TriggerEvent(EventNames.BUY);
        EventManager.RemoveEventListener(EventNames.BUY, A);
        EventManager.TriggerEvent(EventNames.BUY);
        EventManager.TriggerEvent(EventNames.NO_MONEY);
        EventManager.RemoveEventListener(EventNames.BUY, B);
        Assert.Equal((1, 2), (a, b));
    }

    [Fact]
    public void HideByTimerHidesWhilePaused()
    {
        var go = new GameObject("Label");
        go.AddComponent<HideByTimer>();
        // With time scale 0 the object still hides between 0.9 and 1.1 s, so the timer has to
        // count unscaled time.
        Time.timeScale = 0;
        EngineLoop.Run(0.9f);
        Assert.True(go.activeSelf);
        EngineLoop.Run(0.2f);
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void SwipePanelEasesAfterThePointerWithinItsBorders()
    {
        Screen.width = 1080;
        Input.mousePosition = new Vector3(500, 0, 0);
        var panel = new GameObject("Panel").AddComponent<SwipePanelLevel>();
        panel.transform.position = new Vector3(100, 0, 0);
        panel.leftBorderX = -300;
        panel.SetActiveSwipe(true);
        // A 100 px pointer move shifts the panel by only 100/60 in one step, so the panel eases
        // toward the pointer rather than jumping.
        Input.mousePosition = new Vector3(600, 0, 0);
        EngineLoop.Step();
        Assert.Equal(100 + 100 / 60f, panel.transform.position.x, 2);
        Input.mousePosition = new Vector3(5000, 0, 0);
        EngineLoop.Run(10);
        // Far to the right, the panel stops at 540, half of the 1080 screen width set above.
        Assert.Equal(540, panel.transform.position.x);
        Input.mousePosition = new Vector3(-5000, 0, 0);
        EngineLoop.Run(10);
        // Far to the left, it stops at leftBorderX.
        Assert.Equal(-300, panel.transform.position.x);
    }

    [Fact]
    public void RagdollShrinksAfterThreeSeconds()
    {
        var ragdoll = new GameObject("Ragdoll").AddComponent<RagdollAutoScaler>();
        EngineLoop.Run(2.9f);
        // Scales are compared through ToString, so only the printed precision matters.
        Assert.Equal(new Vector3(1, 1, 1).ToString(), ragdoll.transform.localScale.ToString());
        EngineLoop.Run(10);
        // After the three-second mark the scale settles at (0.6, 0, 0.6): x and z shrink and y
        // drops to zero.
        Assert.Equal(new Vector3(0.6f, 0, 0.6f).ToString(), ragdoll.transform.localScale.ToString());
    }
}
