// The host's part of Unity for this game: it builds the two scenes as their scene files would, then reads commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using RangerNet;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// List fields get ListCount children each, or HeartCount when the field name contains "heart",
    /// so BasicsUnitController.hearts gets three images named hearts0 to hearts2 and InitData
    /// starts a side with three lives.
    /// </summary>
    const int ListCount = 4, HeartCount = 3;
    /// <summary>
    /// Fields of these types get one shared prefab per type instead of a scene object, and lists of
    /// them keep their initializer, so battleGridPresets starts empty.
    /// </summary>
    static readonly Type[] PrefabTypes = { typeof(MonsterPreset), typeof(ElementPreset), typeof(BattleGridPreset), typeof(Tips) };
    /// <summary>
    /// Only fields declared in this assembly are wired, and only components from it are wired
    /// further when they are made as children.
    /// </summary>
    static readonly Assembly Game = typeof(GameControl).Assembly;
    /// <summary>
    /// Build replaces these three for each scene, so they describe only the scene built last.
    /// </summary>
    static GameObject root;
    static List<Component> sceneObjects;
    static Dictionary<Type, Component> prefabs;

    public static void Main()
    {
        RegisterScenes();
        SceneManager.LoadScene("HomePageScene");
        string line;
        // Reads one command per line until input ends; a failing command prints one error line and
        // the loop goes on.
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                var output = Run(line.Trim());
                if (output != null) Console.WriteLine(output);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    public static void RegisterScenes()
    {
        // The listed types are created first, and every other object is reached through their
        // fields.
        SceneManager.RegisterBuilder("HomePageScene", () => Build("HomePageScene", typeof(HomePageUIController), typeof(NetworkController)));
        SceneManager.RegisterBuilder("GameScene", () => Build("GameScene", typeof(GameUIController), typeof(GameControl),
            typeof(PlayerController), typeof(ComputerController), typeof(DragGridHelper), typeof(PresetControl)));
    }

    static void Build(string sceneName, params Type[] types)
    {
        root = new GameObject(sceneName);
        sceneObjects = new List<Component>();
        prefabs = new Dictionary<Type, Component>();
        // Each root creates and wires, recursively, every object its fields reach before the
        // NetManager is made.
        foreach (var type in types) SceneObject(type);
        var netManager = new GameObject("NetManager") { tag = "NetManager" };
        netManager.AddComponent<NetManager>();
        SceneManager.MakePrefab(netManager);
        foreach (var c in sceneObjects.ToList())
        {
            // The child GameObject that Wire gave this field is destroyed and replaced by the
            // tagged NetManager prefab.
            if (c is NetworkController nc) ReplaceChild(ref nc.NetManager, netManager);
            if (c is GameUIController guic)
            {
                // Each pagoda's grid column count is the first entry of its layout: 6 cells per
                // row for the shared board, 5 for the two sides.
                foreach (var pagoda in new[] { guic.PagodaPlayer, guic.PagodaEnemy, guic.PagodaPublic })
                    pagoda.AddComponent<GridLayoutGroup>().constraintCount = (pagoda == guic.PagodaPublic ? Consts.CollaborativeLatticeData : Consts.LatticeData)[0];
                // AddMonster parents new monsters under monsterLayer, so after this swap each
                // side's monsters sit under the UI controller's monster objects.
                ReplaceChild(ref guic.gameControl.playerController.monsterLayer, guic.monsterPlayer);
                ReplaceChild(ref guic.gameControl.computerController.monsterLayer, guic.monsterEnemy);
            }
        }
    }

    static void ReplaceChild(ref GameObject field, GameObject value)
    {
        UnityEngine.Object.Destroy(field);
        field = value;
    }

    // The scene's one object of a type, made under the scene root when missing.
    static Component SceneObject(Type type)
    {
        // IsInstanceOfType lets a subclass answer the request, so a field typed
        // BasicsUnitController gets an already made PlayerController or ComputerController.
        var found = sceneObjects.FirstOrDefault(type.IsInstanceOfType);
        if (found != null) return found;
        var go = new GameObject(type.Name);
        go.transform.SetParent(root.transform, false);
        var c = go.AddComponent(type);
        // Panels start hidden, except the player panel and the combat panel.
        if (type.Name.EndsWith("Panel") && type != typeof(PlayerPanel) && type != typeof(CombatPanel)) go.SetActive(false);
        // Registering before Wire means a field that leads back to this type finds this object
        // instead of recursing without end.
        sceneObjects.Add(c);
        Wire(c, true);
        return c;
    }

    static Component Prefab(Type type)
    {
        if (prefabs.TryGetValue(type, out var c)) return c;
        var go = new GameObject(type.Name);
        SceneManager.MakePrefab(go);
        // Cached before Wire for the same reason as in SceneObject; Wire runs with inScene false,
        // so the prefab's own prefab-typed fields stay unset.
        prefabs[type] = c = go.AddComponent(type);
        Wire(c, false);
        return c;
    }

    // Sets the public fields as the scene file would: references, UI children, sprites and lists of them.
    static void Wire(Component owner, bool inScene)
    {
        // Public instance fields declared in this assembly only, so inherited engine fields are
        // untouched; fields of other types, such as ints, bools and enums, keep their values.
        foreach (var f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.DeclaringType.Assembly == Game))
        {
            var type = f.FieldType;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var item = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                // Every sprite list gets one sprite per GameFormation name, three in all, whatever
                // the list is used for.
                if (item == typeof(Sprite))
                    foreach (var formation in Enum.GetNames(typeof(GameFormation))) list.Add(new Sprite { name = formation });
                else if (item == typeof(GameObject) || (typeof(Component).IsAssignableFrom(item) && item != typeof(Transform) && !PrefabTypes.Contains(item)))
                    for (int i = 0; i < (f.Name.ToLower().Contains("heart") ? HeartCount : ListCount); i++) list.Add(Child(owner, f.Name + i, item));
                else continue;
                // Lists of Transform or of prefab types reach continue and keep their initializer;
                // route therefore stays empty, and AddMonster returns early while it is.
                f.SetValue(owner, list);
            }
            else if (type == typeof(Sprite)) f.SetValue(owner, new Sprite { name = f.Name });
            else if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && type.Assembly != Game)) f.SetValue(owner, Child(owner, f.Name, type));
            else if (PrefabTypes.Contains(type)) { if (inScene) f.SetValue(owner, Prefab(type)); }
            else if (typeof(Component).IsAssignableFrom(type)) f.SetValue(owner, SceneObject(type));
        }
    }

    static object Child(Component owner, string name, Type type)
    {
        var go = new GameObject(name);
        go.transform.SetParent(owner.transform, false);
        // Bare GameObject fields get the child itself; components from this assembly are wired as
        // scene objects, so each of CombatPanel.modes' four children gets its own adsButton child.
        if (type == typeof(GameObject)) return go;
        var c = go.AddComponent(type);
        if (type.Assembly == Game) Wire(c, true);
        return c;
    }

    // One command: frames N, pause true|false, show, or Type.Method args.
    public static string Run(string command)
    {
        // Splitting drops repeated spaces; a blank line returns null and prints nothing.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return null;
        switch (words[0])
        {
            case "frames":
                // Each frame advances the scene by 1/30 s and sleeps about that long; a missing
                // count throws and Main prints the error.
                for (int i = 0; i < int.Parse(words[1]); i++)
                {
                    SceneManager.Step(1 / 30f);
                    Thread.Sleep(33);
                }
                return null;
            case "pause":
                SceneManager.SendApplicationPause(bool.Parse(words[1]));
                return null;
            case "show":
                var screen = new StringBuilder();
                foreach (var go in SceneManager.GetRootGameObjects()) Show(go, 0, screen);
                return screen.ToString().TrimEnd();
        }
        // Anything else is "Type.Method args", split at the last dot: "GameEndPanel.Display 125
        // true" names type GameEndPanel and method Display.
        var dot = words[0].LastIndexOf('.');
        // The type is matched by simple name among this assembly's types; no match makes First
        // throw.
        var type = Game.GetTypes().First(t => t.Name == words[0].Substring(0, dot));
        var args = words.Skip(1).ToArray();
        // The first method of that name taking at least the given number of arguments, with every
        // remaining parameter optional, wins; "BasicsUnitController.BloodLoss" alone calls it with
        // -1.
        var method = type.GetMethods().First(m => m.Name == words[0].Substring(dot + 1) && m.GetParameters().Length >= args.Length
            && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
        var values = method.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        // Instance methods run on the first object of the type that is found, inactive ones
        // included.
        var target = method.IsStatic ? null : UnityEngine.Object.FindObjectOfType(type, true);
        // DoNotWrapExceptions lets Main print the method's own exception message.
        var result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
        // Collections other than strings print space-separated; a null result prints nothing.
        return result is IEnumerable items && !(result is string) ? string.Join(" ", items.Cast<object>()) : result?.ToString();
    }

    static object Convert(string arg, Type type)
    {
        // Enums parse by member name, int arrays from comma lists such as 1,2,3, everything else
        // through ChangeType.
        if (type.IsEnum) return Enum.Parse(type, arg);
        if (type == typeof(int[])) return arg.Split(',').Select(int.Parse).ToArray();
        return System.Convert.ChangeType(arg, type);
    }

    static void Show(GameObject go, int depth, StringBuilder screen)
    {
        var text = go.GetComponent<Text>();
        var image = go.GetComponent<Image>();
        // An inactive object or a fully transparent image hides the object and its whole subtree,
        // so grid cells closed by GridDisplay(false) drop out of the listing.
        if (!go.activeSelf || (image != null && image.color.a == 0)) return;
        // One line per object: two spaces per depth, the name, any text in quotes and any sprite
        // name in angle brackets.
        screen.Append(' ', depth * 2).Append(go.name)
            .Append(text != null ? " \"" + text.text + "\"" : "")
            .Append(image != null && image.sprite != null ? " <" + image.sprite.name + ">" : "").AppendLine();
        for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, depth + 1, screen);
    }
}
