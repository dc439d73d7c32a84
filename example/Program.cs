/*
 * Does Unity's part for the game: builds the scene the game expects, with blank placeholder art,
 * plays its frames through the engine stand-in, and plays two runs as a player would (taps, falls,
 * hits), printing after each step what the scene's objects hold.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the game's scene by hand, plays its frames at a fixed 60 per second, and prints what the
/// scene holds after each step of two runs.
/// </summary>
public class Program {

    /// <summary>
    /// The ten colour properties of each player, helix, cap and inverse palette. Palette and
    /// Reached compare materials on exactly these names, so a colour set outside this list is never
    /// checked.
    /// </summary>
    private static readonly string[] Corners = { "_TopColor", "_BottomColor", "_FrontTopColor", "_FrontBottomColor",
        "_BackTopColor", "_BackBottomColor", "_RightTopColor", "_RightBottomColor", "_LeftTopColor", "_LeftBottomColor" };
    /// <summary>
    /// The background palettes carry only these two colours. Palette checks their _Exponent,
    /// _Intensity and _Direction values separately.
    /// </summary>
    private static readonly string[] BackColors = { "_Color1", "_Color2" };

    /// <summary>
    /// Set once by Main and shared by Play, Fall and Print. The tests never use it; they keep the
    /// manager that BuildScene returns.
    /// </summary>
    private static GameManager gm;

    /// <summary>
    /// Empties the engine and builds what the Unity scene holds; prefabs sit under an inactive
    /// holder, as assets outside the scene.
    /// </summary>
    public static GameManager BuildScene()
    {
        // Reset comes first: it empties the scene list, coroutines, clock and PlayerPrefs. A
        // second BuildScene, as each test makes, then starts from nothing rather than beside the
        // last scene's objects.
        Engine.Reset();
        // Clears GameManager's static slot so the manager built below can take it on its first
        // frame. The tests check this with Assert.Same against GameManager.Instance.
        GameManager.SetNull();
        // Children of an inactive holder are inactive in the hierarchy, so Engine never wakes or
        // updates the prefabs and FindObjectOfType skips them.
        GameObject prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);

        GameObject kamera = new GameObject("kamera");
        kamera.AddComponent<Camera>();
        kamera.AddComponent<CameraZoomer>();
        // Start height 3 with the player at the origin gives CameraZoomer an offset of 3. The
        // tests expect y 3 after StartGame and y -37 while following a player at -40.
        kamera.transform.position = new Vector3(0, 3, -10);
        // The player must exist before the first frame, because CameraZoomer.Start looks it up and
        // measures its offset from it.
        new GameObject("player").AddComponent<Player>();

        CharacterSlider slider = new GameObject("slider").AddComponent<CharacterSlider>();
        // Skins sit under the slider with yaw 30 and 60. Each Skin records its yaw in Awake, and a
        // test turns skin0 to 90, then expects the worn copy back at 30.
        slider.skins = new GameObject[] { Skin("skin0", 30, slider), Skin("skin1", 60, slider) };

        MenuManager menu = new GameObject("menu").AddComponent<MenuManager>();
        menu.scoreText = new GameObject("score").AddComponent<TextMesh>();
        // Starts inactive, so Print reports the panel as False until MenuManager.gameOver
        // activates it.
        menu.gameOverPanel = Hidden("gameOverPanel");

        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.kamera = kamera;
        // roadsDad's children are the built tower: segments and their score quads in build order.
        // Print and the tests walk them by their position in this list.
        manager.roadsDad = new GameObject("roadsDad");
        manager.tubes = new GameObject("tubes").transform;
        // With 30, the tests see ten children (five segment and quad pairs) after one second.
        // Raising it to 80 gives fourteen segments.
        manager.roadCamDistance = 30;
        manager.Tutorial1 = Hidden("Tutorial1");
        manager.Tutorial2 = Hidden("Tutorial2");
        manager.Tutorial3 = Hidden("Tutorial3");
        manager.MainStart = Hidden("MainStart");

        // One coin prefab is shared by every segment prefab; Road.MakeCoin clones it under the
        // segment it is called on.
        Object coin = Prefab("coin", prefabs);
        // Creates prefabs named stage1-0 to stage1-2, and so on for each pool. A clone is named
        // like stage1-0(Clone), so the tests read its pool from the text before the dash.
        manager.stage1Roads = Segments("stage1-", 3, coin, prefabs);
        manager.stage2Roads = Segments("stage2-", 3, coin, prefabs);
        manager.stage3Roads = Segments("stage3-", 3, coin, prefabs);
        manager.phantomes = Segments("phantom-", 1, coin, prefabs);
        manager.shooters = Segments("shooter-", 2, coin, prefabs);
        manager.springers = Segments("springer-", 1, coin, prefabs);
        manager.autospringers = Segments("autospringer-", 1, coin, prefabs);
        // The score quad prefab's SpriteRenderer colour starts unset, so a quad counts as best
        // only once ScoreColor.Best copies bestColor into it.
        GameObject quad = Prefab("quad", prefabs);
        quad.AddComponent<SpriteRenderer>();
        quad.AddComponent<ScoreColor>().bestColor = new Color(1, 0.84f, 0, 1);
        manager.quad = quad;
        manager.explosion = Prefab("explosion", prefabs);
        manager.TrailCopy = Prefab("trail", prefabs);

        manager.TrailMat = new Material();
        manager.PlayerMat = new Material();
        manager.HelixMat = new Material();
        manager.CapMat = new Material();
        manager.InverseMat = new Material();
        manager.BackMat = new Material();
        // Hues 0.1, 0.3, 0.5, 0.7 and 0.9 keep the red channel distinct between the five arrays,
        // so a material can match a palette in only one array.
        manager.playerMats = Palettes(0.1f, Corners);
        manager.helixMats = Palettes(0.3f, Corners);
        manager.capMats = Palettes(0.5f, Corners);
        manager.inverseMats = Palettes(0.7f, Corners);
        manager.backMats = Palettes(0.9f, BackColors);
        manager.playerColors = new Color[manager.playerMats.Length];

        // Creates four clips named score0 to score3. The tests expect scoring to set them in that
        // order and wrap to score0 on the fifth point.
        manager.scoreClips = new AudioClip[4];
        for (int i = 0; i < manager.scoreClips.Length; i++)
        {
            manager.scoreClips[i] = new AudioClip { name = "score" + i };
        }
        // Print reads this source's clip to see which score clip was set last.
        manager.sound = new GameObject("sound").AddComponent<AudioSource>();
        return manager;
    }

    /// <summary>
    /// The palette every themed material has reached, or -1 while they are still on their way.
    /// </summary>
    public static int Palette(GameManager manager)
    {
        // Tries each palette index in turn and returns the first one that all five themed
        // materials match. Each index holds distinct values, so at most one index can match. While
        // a tween is still running, the values sit in between, and the method gives -1.
        for (int i = 0; i < manager.playerMats.Length; i++)
        {
            Material back = manager.backMats[i];
            if (Reached(manager.PlayerMat, manager.playerMats[i], Corners) && Reached(manager.HelixMat, manager.helixMats[i], Corners)
                && Reached(manager.CapMat, manager.capMats[i], Corners) && Reached(manager.InverseMat, manager.inverseMats[i], Corners)
                && Reached(manager.BackMat, back, BackColors) && manager.BackMat.GetFloat("_Exponent") == back.GetFloat("_Exponent")
                && manager.BackMat.GetFloat("_Intensity") == back.GetFloat("_Intensity")
                && manager.BackMat.GetVector("_Direction").Equals(back.GetVector("_Direction")))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// True only when every listed colour is equal component by component; properties not in the
    /// list are ignored.
    /// </summary>
    private static bool Reached(Material material, Material palette, string[] colors)
    {
        foreach (string color in colors)
        {
            if (!material.GetColor(color).Equals(palette.GetColor(color)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Steps the engine at 1/60 s per frame; for example, 0.25 s runs 15 steps and 2.5 s runs 150.
    /// </summary>
    public static void Frames(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            Engine.Step(1 / 60f);
        }
    }

    public static void Main()
    {
        gm = BuildScene();
        // Three seconds lets Awake, Start and the opening tweens run and the first tower be built
        // before anything is printed.
        Frames(3);
        Print("menu, the tower built");
        Play();
        Print("run 1, Play tapped");
        Fall(5);
        Print("run 1, fell past 5 quads");
        gm.gameOver();
        // In the tests, a second gameOver in the same run counts no second finished run, so v_over
        // should show one.
        gm.gameOver();
        Frames(1);
        Print("run 1, hit an obstacle (gameOver called twice)");
        Play();
        Print("run 2, Play tapped");
        Fall(8);
        Print("run 2, fell past 8 quads");
        Fall(14);
        Print("run 2, fell past 22 quads");
        gm.gameOver();
        Frames(1);
        Print("run 2, hit an obstacle");
        // The menu's return path stops the tower's spin, takes off the worn skin and tweens back
        // to the menu palette, which the tests expect to be palette 4.
        gm.StopRoadsSpin();
        gm.unSetSkin();
        gm.setMenuColor();
        // 2.5 s outlasts the palette tween; the tests wait 2.1 s for it.
        Frames(2.5f);
        Print("back to the menu");
    }

    /// <summary>
    /// The menu's Play button: hides the game-over panel and starts a run.
    /// </summary>
    private static void Play()
    {
        // MenuManager only ever shows the panel, so the Play button hides it before StartGame.
        MenuManager.Instance.gameOverPanel.SetActive(false);
        gm.StartGame();
        // Half a second lets the restarted run build its first segments before the next printout.
        Frames(0.5f);
    }

    /// <summary>
    /// Drops the player one segment at a time; passing each score quad scores, as its trigger does.
    /// </summary>
    private static void Fall(int quads)
    {
        // FindObjectOfType skips inactive objects, so this needs the player active, as the tests
        // expect StartGame to leave it.
        Transform player = Object.FindObjectOfType<Player>().transform;
        for (int i = 0; i < quads; i++)
        {
            // Segments lie 5.63 apart in the tests, so each step moves the player past one more
            // segment and its quad.
            player.position += new Vector3(0, -5.63f, 0);
            Frames(0.25f);
            // Scores once per segment straight from here, where the game would score through the
            // quad's trigger.
            gm.addScore();
        }
        // Two more seconds let the camera follow and the tower extend below the new depth.
        Frames(2);
    }

    private static void Print(string step)
    {
        // lowest starts at 0, so it reads 0 while the tower is empty; in the tests every segment
        // lies below 0.
        int segments = 0, quads = 0, coins = 0;
        float lowest = 0;
        string best = "none", tutorial = "none";
        foreach (Transform child in gm.roadsDad.transform)
        {
            // Quads carry ScoreColor and segments don't; that is how the children of roadsDad are
            // told apart.
            ScoreColor score = child.GetComponent<ScoreColor>();
            if (score == null)
            {
                segments++;
                lowest = Math.Min(lowest, child.position.y);
                // Every child of a segment counts as a coin, since MakeCoin is what parents
                // objects to a segment.
                foreach (Transform placed in child)
                {
                    coins++;
                }
            }
            else
            {
                quads++;
                // Keeps the name of the last quad wearing bestColor, or none if no quad wears it.
                best = child.GetComponent<SpriteRenderer>().color.Equals(score.bestColor) ? child.gameObject.name : best;
            }
        }
        foreach (GameObject shown in new[] { gm.Tutorial1, gm.Tutorial2, gm.Tutorial3, gm.MainStart })
        {
            // The last active screen in this order wins; the tests expect exactly one to be active
            // after StartGame.
            tutorial = shown.activeSelf ? shown.name : tutorial;
        }
        MenuManager menu = MenuManager.Instance;
        // Searches inactive children too. After unSetSkin, the destroyed copy has left the
        // player's children, so skin reads none.
        Skin skin = Object.FindObjectOfType<Player>().GetComponentInChildren<Skin>();
        Console.WriteLine("== " + step);
        Console.WriteLine("   segments " + segments + ", quads " + quads + ", lowest " + lowest + ", coins " + coins
            + ", best quad " + best + ", tower rotation " + gm.roadsDad.transform.eulerAngles.y);
        Console.WriteLine("   shown " + tutorial + ", score text '" + menu.scoreText.text + "', palette " + Palette(gm)
            + ", clip " + (gm.sound.clip == null ? "none" : gm.sound.clip.name) + ", v_over " + PlayerPrefs.GetInt("v_over")
            + ", high score " + menu.highScore + ", game-over panel " + menu.gameOverPanel.activeSelf
            + ", camera y " + gm.kamera.transform.position.y + ", skin " + (skin == null ? "none" : skin.gameObject.name));
    }

    /// <summary>
    /// Makes an inactive scene object for screens and panels that the game switches on.
    /// </summary>
    private static GameObject Hidden(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Parented under the inactive holder, the prefab stays dormant. Instantiate's clone gets no
    /// parent and keeps only the prefab's own active flag.
    /// </summary>
    private static GameObject Prefab(string name, GameObject prefabs)
    {
        GameObject prefab = new GameObject(name);
        prefab.transform.parent = prefabs.transform;
        return prefab;
    }

    /// <summary>
    /// Segment prefabs are inactive: InstaRoad activates each copy once it is placed.
    /// </summary>
    private static Object[] Segments(string name, int count, Object coin, GameObject prefabs)
    {
        Object[] segments = new Object[count];
        for (int i = 0; i < count; i++)
        {
            GameObject segment = Prefab(name + i, prefabs);
            segment.AddComponent<Road>().coin = coin;
            segment.SetActive(false);
            segments[i] = segment;
        }
        return segments;
    }

    /// <summary>
    /// The angle is the yaw that Skin.Awake records and that SkinStartLocalRotation later restores.
    /// </summary>
    private static GameObject Skin(string name, float angle, CharacterSlider slider)
    {
        GameObject skin = new GameObject(name);
        skin.AddComponent<Skin>();
        skin.transform.eulerAngles = new Vector3(0, angle, 0);
        skin.transform.parent = slider.transform;
        return skin;
    }

    /// <summary>
    /// Five palette materials with colours distinct across palettes, properties and arrays.
    /// </summary>
    private static Material[] Palettes(float hue, string[] colors)
    {
        // Builds five palettes per array, so Palette returns an index from 0 to 4.
        Material[] palettes = new Material[5];
        for (int i = 0; i < palettes.Length; i++)
        {
            palettes[i] = new Material();
            for (int j = 0; j < colors.Length; j++)
            {
                // Green i / 5 separates palettes and blue j / 10 separates properties. For
                // example, property 3 of helix palette 2 is (0.3, 0.4, 0.3, 1).
                palettes[i].SetColor(colors[j], new Color(hue, i / 5f, j / 10f, 1));
            }
            // Exponent hue + i and intensity hue - i also differ per palette and per array; for
            // example, background palette 4 holds 4.9 and -3.1.
            palettes[i].SetFloat("_Exponent", hue + i);
            palettes[i].SetFloat("_Intensity", hue - i);
            palettes[i].SetVector("_Direction", new Vector4(hue, i, 0, 1));
        }
        return palettes;
    }
}
