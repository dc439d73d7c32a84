/*
 * Drives GameManager through the scene that Program.BuildScene makes and checks what its objects
 * hold after set numbers of frames. xUnit builds a new instance for each test, so the field
 * initializer gives each test a fresh scene, and BuildScene resets the engine's static state
 * first. That shared static state is why parallel test runs are turned off. Time passes only
 * through Program.Frames or Engine.Step, at 1/60 s a frame, so the expected counts and positions
 * follow from frame counts. Children lists roadsDad in build order: even indices are segments and
 * odd ones their score quads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the scene the example builds, a frame at a time.
/// </summary>
public class GameTests {

    private readonly GameManager gm = Program.BuildScene();
    /// <summary>
    /// Read right after BuildScene, before any frame; FindObjectOfType finds the player because it
    /// is active.
    /// </summary>
    private readonly Transform player = Object.FindObjectOfType<Player>().transform;

    private static List<Transform> Children(GameObject parent)
    {
        // Takes a snapshot of the children in parent order, so later builds or removals don't
        // change a list already taken.
        return parent.transform.Cast<Transform>().ToList();
    }

    private static bool HasCoin(Transform segment)
    {
        return Children(segment.gameObject).Count > 0;
    }

    private static bool IsBest(Transform quad)
    {
        return quad.GetComponent<SpriteRenderer>().color.Equals(quad.GetComponent<ScoreColor>().bestColor);
    }

    [Fact]
    public void StartRegistersOnceSetsTheFrameRateTweensToMenuPaletteAndResetsTheBuildHeight()
    {
        // This second GameManager copy is expected to be destroyed on the first frames, with the
        // original kept as Instance.
        GameObject duplicate = (GameObject)Object.Instantiate(gm.gameObject);
        Application.targetFrameRate = 0;
        QualitySettings.vSyncCount = 1;
        // The expectations here are that 100 survives the first frames and that the first segment
        // still lies at -5.89, that is -0.26 - 5.63.
        gm.lastRoad = 100;
        Program.Frames(0.05f);
        Assert.Same(gm, GameManager.Instance);
        Assert.True(duplicate == null);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(100, gm.lastRoad);
        Program.Frames(2.1f);
        // Palette 4 is the menu palette, which the opening tween reaches within 2.1 s.
        Assert.Equal(4, Program.Palette(gm));
        Assert.Equal(-5.89f, Children(gm.roadsDad)[0].position.y, 3);
    }

    [Fact]
    public void TickLoopMovesTheTubesBuildsOneSegmentATickAndSpinsAfterALoss()
    {
        // Moves the player before the first frame; the later check expects the tubes at the same y
        // of -2.
        player.position = new Vector3(0, -2, 0);
        // Steps until the first tick builds. Each tick is expected to add one segment and its
        // quad, two children.
        while (Children(gm.roadsDad).Count == 0)
        {
            Engine.Step(1 / 60f);
        }
        Assert.Equal(2, Children(gm.roadsDad).Count);
        Engine.Step(1 / 60f);
        Assert.Equal(4, Children(gm.roadsDad).Count);
        Program.Frames(1);
        Assert.Equal(-2, gm.tubes.position.y);
        // Subtracting 0.27 turns the last child, a quad, into its segment's y. Here -28.41 is
        // -0.26 - 5.63 * 5, the fifth segment.
        Assert.Equal(-28.41f, Children(gm.roadsDad).Last().position.y - 0.27f, 3);

        gm.gameOver();
        Program.Frames(1);
        Assert.Equal(36, gm.roadsDad.transform.eulerAngles.y, 3);

        // BuildScene resets the engine, so the first scene is gone; with RoadTest set, the new one
        // is expected to build nothing.
        GameManager test = Program.BuildScene();
        test.RoadTest = true;
        Program.Frames(1);
        Assert.Empty(Children(test.roadsDad));
    }

    [Fact]
    public void EachSegmentLies563BelowTheLastWithItsQuadCoinAndBestMark()
    {
        // High score 3 should mark the fourth quad (i == 3) as best.
        PlayerPrefs.SetInt("highScore", 3);
        Program.Frames(1);
        List<Transform> tower = Children(gm.roadsDad);
        Assert.Equal(10, tower.Count);
        for (int i = 0; i < tower.Count / 2; i++)
        {
            Transform segment = tower[2 * i], quad = tower[2 * i + 1];
            // Segment i lies at -0.26 - 5.63 * (i + 1); for example, -11.52 for i = 1. Its quad
            // sits 0.27 higher and is named after the segment's y.
            Assert.Equal(-0.26f - 5.63f * (i + 1), segment.position.y, 3);
            Assert.Equal(segment.position.y + 0.27f, quad.position.y, 3);
            Assert.Equal("quad(Clone)" + segment.position.y, quad.gameObject.name);
            Assert.Equal(i == 0, HasCoin(segment));
            Assert.Equal(i == 3, IsBest(quad));
        }
    }

    [Fact]
    public void StagesRequiredSpecialsAndRepeatsFollowTheRoadNumber()
    {
        string[] specialOrder = { "phantom", "shooter", "shooter", "springer", "autospringer" };
        bool stage3AtTen = false;
        HashSet<int> specialRoads = new HashSet<int>();
        // Builds thirty scenes because pool choice is random. The checks inside the loop hold for
        // every draw; the two after it must hold across all the builds together.
        for (int build = 0; build < 30; build++)
        {
            GameManager manager = Program.BuildScene();
            // Set before the first frame to get a deeper tower of fourteen segments.
            manager.roadCamDistance = 80;
            Program.Frames(0.5f);
            List<Transform> segments = Children(manager.roadsDad).Where((road, i) => i % 2 == 0).ToList();
            List<string> specials = new List<string>();
            Assert.Equal(14, segments.Count);
            Assert.False(IsBest(Children(manager.roadsDad)[1]));
            for (int i = 0; i < segments.Count; i++)
            {
                string name = segments[i].gameObject.name, kind = name.Split('-')[0];
                // Roads 0 and 1 must be stage 1, stage 3 can't appear before road 10, and no
                // prefab may repeat back to back.
                Assert.True(i >= 2 || kind == "stage1", name + " at road " + i);
                Assert.True(i >= 10 || kind != "stage3", name + " at road " + i);
                Assert.True(i == 0 || name != segments[i - 1].gameObject.name, name + " twice at road " + i);
                if (!kind.StartsWith("stage"))
                {
                    specialRoads.Add(i);
                    specials.Add(name);
                }
                stage3AtTen |= i == 10 && kind == "stage3";
            }
            Assert.NotEmpty(specials);
            // When several specials appear, they come in phantom, shooter, shooter, springer,
            // autospringer order; the next check demands that the two shooter picks differ.
            Assert.Equal(specialOrder.Take(specials.Count), specials.Select(name => name.Split('-')[0]));
            Assert.True(specials.Count < 3 || specials[1] != specials[2]);
        }
        Assert.True(stage3AtTen);
        // Across all builds, specials land on exactly roads 2 to 8.
        Assert.Equal(Enumerable.Range(2, 7), specialRoads.OrderBy(road => road));
    }

    [Fact]
    public void StartGameShowsThePlayerInTheSkinResetsTheCameraAndRebuildsTheTower()
    {
        GameObject skin = Object.FindObjectOfType<CharacterSlider>().getMainSkin();
        Program.Frames(1.5f);
        gm.addScore();
        gm.gameOver();
        // Disturbs what StartGame is expected to restore: player position and active flag, camera
        // height and the slider skin's yaw.
        player.position = new Vector3(0, -40, 0);
        player.gameObject.SetActive(false);
        gm.kamera.transform.position = new Vector3(0, -37, -10);
        skin.transform.eulerAngles = new Vector3(0, 90, 0);
        gm.StartGame();
        Assert.True(player.gameObject.activeSelf);
        Assert.Equal(0, player.position.y);
        Assert.Equal("skin0(Clone)", player.GetComponentInChildren<Skin>().gameObject.name);
        // 30 is skin0's yaw from BuildScene, so the worn copy's yaw must have been restored rather
        // than cloned at 90.
        Assert.Equal(30, player.GetComponentInChildren<Skin>().transform.eulerAngles.y);
        Assert.Equal(3, gm.kamera.transform.position.y);
        Assert.Empty(Children(gm.roadsDad));
        Assert.Equal("0", MenuManager.Instance.scoreText.text);
        Assert.Equal(0, gm.getScore());

        // Following is expected to be on after StartGame, which puts the camera at -40 + 3.
        player.position = new Vector3(0, -40, 0);
        Program.Frames(0.5f);
        Assert.Equal(-37, gm.kamera.transform.position.y);
        Assert.Equal(0, gm.roadsDad.transform.eulerAngles.y);
        List<Transform> tower = Children(gm.roadsDad);
        Assert.StartsWith("stage1-", tower[0].gameObject.name);
        Assert.DoesNotContain(tower, HasCoin);
    }

    [Fact]
    public void StartGameChoosesTheTutorialByFinishedRuns()
    {
        string[] shown = { "Tutorial1", "Tutorial2", "Tutorial3", "MainStart" };
        Program.Frames(0.2f);
        for (int runs = 0; runs < shown.Length; runs++)
        {
            // v_over counts finished runs: 0 to 2 pick Tutorial1 to Tutorial3 and 3 picks
            // MainStart, with one screen shown at a time.
            PlayerPrefs.SetInt("v_over", runs);
            gm.StartGame();
            GameObject[] screens = { gm.Tutorial1, gm.Tutorial2, gm.Tutorial3, gm.MainStart };
            Assert.Equal(new[] { shown[runs] }, screens.Where(screen => screen.activeSelf).Select(screen => screen.name));
        }
    }

    [Fact]
    public void EveryThirdPointTweensAnotherPaletteWithItsTrailTint()
    {
        HashSet<int> seen = new HashSet<int>();
        Program.Frames(2.1f);
        int palette = Program.Palette(gm);
        // Loops until palette 3 has appeared along with another palette, capped at 60 runs because
        // the choice is random.
        for (int run = 0; run < 60 && !(seen.Contains(3) && seen.Count > 1); run++)
        {
            gm.StartGame();
            // Two points leave the palette alone; the third is expected to tween to a different,
            // complete palette.
            gm.addScore();
            gm.addScore();
            Program.Frames(2.1f);
            Assert.Equal(palette, Program.Palette(gm));
            gm.addScore();
            Program.Frames(2.1f);
            Assert.NotEqual(palette, Program.Palette(gm));
            palette = Program.Palette(gm);
            Assert.NotEqual(-1, palette);
            // The trail's _TintColor red is expected to be 0 for palette 3 and 1 otherwise.
            Assert.Equal(palette == 3 ? 0 : 1, gm.TrailMat.GetColor("_TintColor").r);
            seen.Add(palette);
            gm.gameOver();
        }
        Assert.Contains(3, seen);
    }

    [Fact]
    public void ScoringCyclesTheClipsAndEvery20thPointFreesThe34OldestEntries()
    {
        Program.Frames(0.5f);
        gm.StartGame();
        List<string> clips = new List<string>();
        int built = 0;
        for (int point = 1; point <= 40; point++)
        {
            // Before points 1 and 21, the player drops 120 and a second passes, so the tower is
            // deep enough for the trimming check.
            if (point % 20 == 1)
            {
                player.position += new Vector3(0, -120, 0);
                Program.Frames(1);
                built = Children(gm.roadsDad).Count;
            }
            gm.addScore();
            clips.Add(gm.sound.clip.name);
        }
        Assert.Equal("40", MenuManager.Instance.scoreText.text);
        Assert.Equal(new[] { "score0", "score1", "score2", "score3", "score0" }, clips.Take(5));
        // built is read after point 20 has already freed 34 entries, so only point 40 counts here.
        // With 68 entries (34 segment and quad pairs) freed in all, the first left is segment 34,
        // at -0.26 - 5.63 * 35.
        Assert.Equal(built - 34, Children(gm.roadsDad).Count);
        Assert.Equal(-0.26f - 5.63f * 35, Children(gm.roadsDad)[0].position.y, 3);
    }

    [Fact]
    public void GameOverCountsTheRunOnceKeepsTheHighScoreAndRestartsTheColourCount()
    {
        Program.Frames(0.5f);
        gm.StartGame();
        gm.addScore();
        gm.addScore();
        // Slowed time is expected back at 1 after gameOver.
        Time.timeScale = 0.5f;
        gm.gameOver();
        // The second call must not count another run, so v_over stays 1.
        gm.gameOver();
        Assert.Equal(1, PlayerPrefs.GetInt("v_over"));
        Assert.Equal(1, Time.timeScale);
        Assert.True(MenuManager.Instance.gameOverPanel.activeSelf);
        Assert.Equal(2, MenuManager.Instance.highScore);
        player.position = new Vector3(0, -40, 0);
        Program.Frames(0.5f);
        Assert.Equal(3, gm.kamera.transform.position.y);
        // After a loss, the camera stays at its start height even with the player at -40, and the
        // tower spins.
        Assert.True(gm.roadsDad.transform.eulerAngles.y > 0);

        gm.StartGame();
        gm.addScore();
        Program.Frames(2.1f);
        Assert.Equal(4, Program.Palette(gm));
        // A one-point run scores below the high score of 2, which must stay.
        gm.gameOver();
        Assert.Equal(2, MenuManager.Instance.highScore);
    }

    [Fact]
    public void MenuCallsStopTheSpinTakeOffTheSkinFollowRestoreTheMenuPaletteAndFreeTheSlot()
    {
        Program.Frames(0.5f);
        gm.StartGame();
        gm.addScore();
        gm.addScore();
        gm.addScore();
        gm.gameOver();
        Program.Frames(2.1f);
        // Three points have moved the themed materials off menu palette 4.
        Assert.NotEqual(4, Program.Palette(gm));

        gm.StopRoadsSpin();
        gm.unSetSkin();
        gm.followCam(true);
        gm.setMenuColor();
        player.position = new Vector3(0, -40, 0);
        Program.Frames(2.1f);
        Assert.Equal(0, gm.roadsDad.transform.eulerAngles.y);
        Assert.Null(player.GetComponentInChildren<Skin>());
        Assert.Equal(-37, gm.kamera.transform.position.y);
        Assert.Equal(4, Program.Palette(gm));
        // The score survives gameOver and the menu calls; the earlier test expects only StartGame
        // to zero it.
        Assert.Equal(3, gm.getScore());

        // With the slot cleared, a copy of the manager made by Instantiate must register itself on
        // its first frame.
        GameManager.SetNull();
        GameManager next = ((GameObject)Object.Instantiate(gm.gameObject)).GetComponent<GameManager>();
        Engine.Step(1 / 60f);
        Assert.Same(next, GameManager.Instance);
    }
}
