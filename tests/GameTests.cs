/*
 * Tests drive the game only through Host text commands and then read the scene or the returned
 * screen text. The constructor reloads the scene, which clears the objects and coroutines, and
 * runs one frame so that each Start runs before any card is read. Click turns a card's world
 * position into a screen point, so the host's hit test picks that card.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    private readonly MemoryCard[] cards;

    public GameTests()
    {
        Host.Load();
        Host.Run("wait 0");
        cards = Host.Cards().ToArray();
    }

    /// <summary>
    /// Inverts the stub camera's mapping of 108 pixels per unit around the screen centre (960,
    /// 540): the card at (-6, 2.5) gives "click 312 810".
    /// </summary>
    private static string Click(MemoryCard c) => Host.Run($"click {960 + c.transform.position.x * 108:0} {540 + c.transform.position.y * 108:0}");

    /// <summary>
    /// A face-down card shows the sprite that Build names "back", so any other sprite name means
    /// face up.
    /// </summary>
    private static bool Up(MemoryCard c) => c.GetComponent<SpriteRenderer>().sprite.name != "back";

    private static Vector3 At(string name) => GameObject.Find(name).transform.position;

    [Fact]
    public void DealsPairsFaceDownOnTheGrid()
    {
        Assert.False(Cursor.visible);
        // Ids 0 to 17, each on exactly two cards.
        Assert.Equal(Enumerable.Range(0, 36).Select(i => i / 2), cards.Select(c => c.Id).Order());
        // The grid has 9 columns 1.5 apart and 4 rows 1.7 apart, from (-6, 2.5) at the top left,
        // in Cards order.
        Assert.Equal(Enumerable.Range(0, 36).Select(i => new Vector3(-6 + i % 9 * 1.5f, 2.5f - i / 9 * 1.7f, 0)), cards.Select(c => c.transform.position));
        Assert.DoesNotContain(cards, Up);
    }

    [Fact]
    public void TimeOutLosesAndItsButtonRestarts()
    {
        // 108.1 s is 5405 frames of 0.02 s, just past the 108 s that the time label shows at the
        // start.
        Assert.Contains("sounds: loss\nbuttons: Поражение", Host.Run("wait 108.1"));
        Assert.Equal(new Vector3(0, 0, -10), At("Loss Screen"));
        // In GUI coordinates, where y runs down, this point has y = 1080 - 810 = 270.
        Host.Run("click 960 810");
        Assert.Contains("Времени: 108", Host.Run("wait 0"));
        Assert.Equal(36, Host.Cards().Count(c => !Up(c)));
    }

    [Fact]
    public void RestartButtonHighlightsAndRestarts()
    {
        // (1770, 994) maps to world (7.5, 4.2), the Restart collider's centre, so the button turns
        // cyan; 1500 maps to x = 5, outside it, which restores white.
        Assert.Contains("Restart Color { r = 0, g = 1", Host.Run("move 1770 994"));
        Assert.Contains("Restart Color { r = 1, g = 1", Host.Run("move 1500 994"));
        Host.Run("click 1770 994");
        // Restart builds a new scene, so none of the old cards remain.
        Assert.DoesNotContain(cards[0], Host.Cards());
    }

    [Fact]
    public void CursorFollowsTheMouse()
    {
        Host.Run("move 420 270");
        // x is the mouse shifted by the cursor's deltaX of 12 pixels; y is (270 - 540) / 108 =
        // -2.5.
        Assert.Equal(new Vector3((420 + 12 - 960) / 108f, -2.5f, -9.7f), At("Cursor"));
    }

    [Fact]
    public void PairScoresOnceAndAllPairsWin()
    {
        MemoryCard first = cards[0], second = cards.Last(c => c.Id == first.Id);
        Click(first);
        // Clicking a card that is already face up changes neither the score nor the attempts.
        Assert.Contains("Счет: 0  Попыток: 72", Click(first));
        Assert.Matches("Счет: 1  Попыток: 71(.|\n)*sounds: match\n", Click(second));
        Assert.True(Up(first) && Up(second));
        // After this, the other 17 pairs take 34 one-frame clicks, about 0.68 s, and the total
        // stays under 108 s.
        Host.Run("wait 107");
        foreach (var pair in cards.Where(c => c.Id != first.Id).GroupBy(c => c.Id))
        {
            Click(pair.First());
            Click(pair.Last());
        }
        Assert.Contains("sounds: win\nbuttons: ЭТО ПОБЕДА!", Host.Run("wait 1"));
        Assert.Equal(new Vector3(0, 0, -10), At("Win Screen"));
    }

    [Fact]
    public void MissTurnsBackAndSeventyTwoLose()
    {
        // third differs in Id from second; with two cards already up, its click must leave it face
        // down.
        MemoryCard first = cards[0], second = cards.First(c => c.Id != first.Id), third = cards.Last(c => c.Id != second.Id);
        Click(first);
        Click(second);
        Click(third);
        Assert.Equal(new[] { true, true, false }, new[] { first, second, third }.Select(Up));
        // Half a second lets the missed pair turn back and costs one attempt.
        Assert.Contains("Попыток: 71", Host.Run("wait 0.5"));
        Assert.DoesNotContain(cards, Up);
        string screen = "";
        // 71 more misses use up the rest of the 72 attempts.
        for (int i = 1; i < 72; i++)
        {
            Click(first);
            Click(second);
            screen = Host.Run("wait 0.5");
        }
        Assert.Matches("Попыток: 0(.|\n)*sounds: loss", screen);
        Assert.Equal(new Vector3(0, 0, -10), At("Loss Screen"));
    }
}
