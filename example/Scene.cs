// The host's part, as Unity and the device would play it: builds the game's scene in code (scenes are
// not written), runs its frames and turns the player's taps and swipes, typed one a line, into calls
// and input frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class Scene
{
    public readonly GameObject cam;
    public readonly Manager manager;
    private readonly SpriteRenderer bg;

    public Scene()
    {
        // Clears the behaviours, coroutines and game time left by an earlier Scene; the tests
        // build several Scenes in one process, and without this the old Manager would keep
        // updating beside the new one.
        Host.Clear();
        cam = new GameObject("Main Camera");
        cam.transform.position = new Vector3(0, 1, -10);
        // AddComponent calls each behaviour's Awake at once, in this order, while Start waits for
        // the Host.Frame at the end of the constructor, so the panel fields set below are in place
        // when Start runs.
        manager = cam.AddComponent<Manager>();
        cam.AddComponent<Admob>();
        cam.AddComponent<OpenChoose>();
        cam.AddComponent<SendStat>();
        cam.AddComponent<AndroidExtras>();
        cam.AddComponent<ShareBunch>();
        cam.AddComponent<SwipeManager>();
        LanguagePack language = cam.AddComponent<LanguagePack>();
        bg = Child(cam, "bg").AddComponent<SpriteRenderer>();

        // The chained assignment gives LanguagePack and Manager the same object; a null parent
        // makes it a root, so its active state does not follow the camera's.
        language.mainMenu = manager.mainMenu = Child(null, "mainMenu");
        language.chooseMenu = manager.chooseMenu = Child(null, "chooseMenu");
        Child(manager.chooseMenu, "choose4").AddComponent<Image>();
        Child(manager.chooseMenu, "choose5").AddComponent<Image>();
        language.gameScreen = manager.gameScreen = Child(null, "gameScreen");
        Child(manager.gameScreen, "speed_text").AddComponent<Text>();
        Child(manager.gameScreen, "distance_text").AddComponent<Text>();
        manager.resultScreen = Child(null, "resultScreen");
        // RectTransform derives rect from sizeDelta, so this panel's rect is 600 by 400, the image
        // size the share test expects.
        GameObject results = Child(manager.resultScreen, "results");
        ((RectTransform)results.transform).sizeDelta = new Vector2(600, 400);
        results.transform.position = new Vector3(540, 960);
        Child(results, "result_speed_text").AddComponent<Text>();
        Child(results, "result_distance_text").AddComponent<Text>();
        manager.shareMenu = Child(null, "shareMenu");
        manager.advMenu = Child(null, "advMenu");
        manager.resultScreen.SetActive(false);
        manager.shareMenu.SetActive(false);
        manager.advMenu.SetActive(false);

        // A flat tile at every index that a track number takes, 5 × 20 units.
        Sprite tile = Sprite.Create(new Texture2D(500, 2000), new Rect(0, 0, 500, 2000), new Vector2(0.5f, 0.5f));
        for (int i = 0; i <= 5; i++)
        {
            GameObject prefab = new GameObject("tile");
            // Turned 90 degrees about x, the sprite's 20-unit height lies along z instead of y, so
            // the tile lies flat.
            prefab.transform.eulerAngles = new Vector3(90, 0, 0);
            prefab.AddComponent<SpriteRenderer>().sprite = tile;
            manager.newObject.Add(prefab);
        }
        // This frame starts the behaviours of active objects, so the first Screen already shows
        // what Start set.
        Host.Frame();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.parent = parent?.transform;
        return child;
    }

    /// <summary>Plays one command, then one frame.</summary>
    public void Do(string command)
    {
        // Repeated spaces are dropped; an empty line would leave no w[0], which is why Main skips
        // blank lines.
        string[] w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The invariant culture keeps 0.25 parsing the same when the current culture writes a
        // comma.
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "play": manager.StartGame(); break;
            case "track": manager.chooseClick(int.Parse(w[1])); break;
            case "swipe": Drag(new Vector3(F(1), F(2)), new Vector3(F(3), F(4)), F(5)); break;
            // The loop runs one frame fewer than seconds times 60 and the frame after the switch
            // adds the last: wait 1 gives 59 plus 1, 60 frames of 1/60 s.
            case "wait": for (int i = 1; i < Math.Round(F(1) * 60); i++) Host.Frame(); break;
            // The key lasts one frame: the Host.Frame below reads it, then clears it.
            case "back": Input.key = KeyCode.Escape; break;
            case "close": manager.closeResult(); break;
            case "share": manager.Share(); break;
            case "shareclose": manager.ShareClose(); break;
            case "more": manager.More(); break;
            case "yes": cam.GetComponent<AndroidExtras>().Answer(true); break;
            case "no": cam.GetComponent<AndroidExtras>().Answer(false); break;
            case "watch": Advertisement.Answer(ShowResult.Finished); break;
            case "skip": Advertisement.Answer(ShowResult.Skipped); break;
            case "fail": Advertisement.Answer(ShowResult.Failed); break;
            // Returns before the frame, so an unknown command does not move game time.
            default: Console.WriteLine("unknown command: " + command); return;
        }
        Host.Frame();
    }

    /// <summary>Mouse button 0 pressed at from, dragged over the frames of the duration, released at to.</summary>
    public void Drag(Vector3 from, Vector3 to, float seconds)
    {
        // At least one frame, so press and release never share a frame: 0.25 s gives 15, and the
        // loop runs 16 frames, 0 to 15, which puts 0.25 s between press and release.
        int frames = Math.Max(1, (int)Math.Round(seconds * 60));
        for (int i = 0; i <= frames; i++)
        {
            Input.mousePosition = Vector3.Lerp(from, to, (float)i / frames);
            // Exactly one of the three flags is true on each frame, and Host.Frame clears them
            // after it.
            Input.mouseDown = i == 0;
            Input.mouseHeld = i > 0 && i < frames;
            Input.mouseUp = i == frames;
            Host.Frame();
        }
    }

    /// <summary>The active panels with their texts and images, the background, the camera's z and the tiles.</summary>
    public string Screen()
    {
        List<string> lines = new List<string>();
        foreach (GameObject panel in new[] { manager.advMenu, manager.shareMenu, manager.resultScreen, manager.mainMenu, manager.chooseMenu, manager.gameScreen }.Where(p => p.activeInHierarchy))
        {
            // Texts come before images; line breaks become spaces so each panel stays on one line,
            // and a null text or sprite leaves nothing after the colon.
            IEnumerable<string> shown = panel.GetComponentsInChildren<Text>(false).Select(t => t.gameObject.name + ": " + t.text?.Replace("\n", " "))
                .Concat(panel.GetComponentsInChildren<Image>(false).Select(i => i.gameObject.name + ": " + i.sprite?.name));
            lines.Add("[" + panel.name + "] " + string.Join(" | ", shown));
        }
        // Tiles are counted with inactive ones included, over every object under gameScreen.
        lines.Add("bg: " + bg.sprite?.name + " | camera z: " + cam.transform.position.z.ToString("F1", CultureInfo.InvariantCulture)
            + " | tiles: " + manager.gameScreen.GetComponentsInChildren<SpriteRenderer>(true).Length);
        return string.Join("\n", lines);
    }

    public static void Main(string[] args)
    {
        Application.isEditor = args.Contains("--editor");
        bool quit = false;
        // Quit raises this event, which ends the loop once the current command's screen is
        // printed.
        Application.quitting += () => quit = true;
        Scene scene = new Scene();
        Console.WriteLine(scene.Screen());
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                Console.WriteLine("> " + line);
                scene.Do(line);
                Console.WriteLine(scene.Screen());
            }
        }
    }
}
